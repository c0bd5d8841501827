/*
 * Result variable that links to its raw data column.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IStringVariable : IResultVariable
    {
        IResultColumn rawDataColumn { get; set; }
    }
}
