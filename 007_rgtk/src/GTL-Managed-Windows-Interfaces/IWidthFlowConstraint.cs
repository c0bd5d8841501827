/*
 * Width constraint adding an adjustment mode plus anchor, minimum and maximum widths kept as
 * strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IWidthFlowConstraint : IWidthConstraint
    {
        FlowConstraintAdjustment adjustment { get; set; }
        string anchor { get; set; }
        string minWidth { get; set; }
        string maxWidth { get; set; }
    }
}
