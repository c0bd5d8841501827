/*
 * Vertical constraint model holding an offset kept as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IVerticalConstraint : IBIRDModel
    {
        string offset { get; set; }
    }
}
