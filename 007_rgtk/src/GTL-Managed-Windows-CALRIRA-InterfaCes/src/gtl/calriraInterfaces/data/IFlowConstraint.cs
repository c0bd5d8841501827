/*
 * Declares a flow constraint that bundles a z-index, kept as a string, with four sub-constraints:
 * horizontal, vertical, width and height.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IFlowConstraint : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string zIndex { get; set; }

        IHorizontalFlowConstraint horizontalConstraint { get; set; }

        IVerticalFlowConstraint verticalConstraint { get; set; }

        IWidthFlowConstraint widthConstraint { get; set; }

        IHeightFlowConstraint heightConstraint { get; set; }
    }
}
