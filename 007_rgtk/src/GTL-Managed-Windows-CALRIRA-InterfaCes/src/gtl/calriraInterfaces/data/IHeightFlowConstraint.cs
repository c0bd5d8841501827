/*
 * Extends the height constraint with an adjustment mode, an anchor, and minimum and maximum
 * heights, each size stored as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IHeightFlowConstraint : IHeightConstraint, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        FlowConstraintAdjustment adjustment { get; set; }

        string anchor { get; set; }

        string minHeight { get; set; }

        string maxHeight { get; set; }
    }
}
