/*
 * Shared base for the models that IPositionedModelOwner keeps in its visualsAndContainers list: a
 * name, height and width as strings, and a relative and a flow constraint.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPositionedModel : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string name { get; set; }
		string height { get; set; }
		string width { get; set; }
		IRelativeConstraint relativeConstraint { get; set; }
		IFlowConstraint flowConstraint { get; set; }
    }
}
