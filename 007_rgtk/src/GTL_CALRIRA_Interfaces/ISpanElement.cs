/*
 * A span of text content with a style class and an action.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISpanElement : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string styleClass { get; set; }
		IAbstractAction action { get; set; }
		string content { get; set; }
    }
}
