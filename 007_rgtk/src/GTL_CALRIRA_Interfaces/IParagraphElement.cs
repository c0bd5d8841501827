/*
 * Declares a paragraph model: a style class name plus a list of ISpanElement spans.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IParagraphElement : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string styleClass { get; set; }
		List<ISpanElement> spans { get; set; }
    }
}
