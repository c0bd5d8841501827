/*
 * Model carrying stylesheet content as a single string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IStylesheet : IBIRDModel
    {
        string content { get; set; }
    }
}
