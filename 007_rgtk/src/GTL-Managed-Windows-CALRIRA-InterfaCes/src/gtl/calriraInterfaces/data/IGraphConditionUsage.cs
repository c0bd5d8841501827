/*
 * Declares how a graph condition is used, through a containers string and a visual type value.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IGraphConditionUsage : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string containers { get; set; }

        GraphConditionVisualType visualType { get; set; }
    }
}
