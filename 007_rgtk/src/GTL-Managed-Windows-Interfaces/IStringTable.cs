/*
 * String-table model with a data format, a row count and string content.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IStringTable : IBIRDModel
    {
        DataFormat format { get; set; }
        int rowCount { get; set; }
        string content { get; set; }
    }
}
