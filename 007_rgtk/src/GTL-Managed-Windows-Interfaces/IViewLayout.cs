/*
 * Named view layout with width and height kept as strings, plus a relative constraint and a flow
 * constraint.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IViewLayout : IBIRDModel
    {
        string name { get; set; }
        string width { get; set; }
        string height { get; set; }
        IRelativeConstraint relativeConstraint { get; set; }
        IFlowConstraint flowConstraint { get; set; }
    }
}
