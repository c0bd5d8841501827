/*
 * Stylesheet model naming a file; it extends IBIRDModel, not IStylesheet.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IStylesheetFile : IBIRDModel
    {
        string file { get; set; }
    }
}
