/*
 * Groups a z-index, held as a string, with separate width, height, horizontal and vertical
 * constraint models.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRelativeConstraint : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        string zIndex { get; set; }
        IWidthConstraint widthConstraint { get; set; }
        IHeightConstraint heightConstraint { get; set; }
        IHorizontalConstraint horizontalConstraint { get; set; }
        IVerticalConstraint verticalConstraint { get; set; }
    }
}
