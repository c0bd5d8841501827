/*
 * Vertical constraint adding a top, middle or bottom position plus previous and next offsets as
 * strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IVerticalFlowConstraint : IVerticalConstraint
    {
        VerticalFlowConstraintPosition position { get; set; }
        string offsetPrevious { get; set; }
        string offsetNext { get; set; }
    }
}
