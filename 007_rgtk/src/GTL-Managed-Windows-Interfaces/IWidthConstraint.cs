/*
 * Width constraint model holding a width kept as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IWidthConstraint : IBIRDModel
    {
        string width { get; set; }
    }
}
