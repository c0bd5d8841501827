/*
 * Summary model giving a style class, a before or after position and a total.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITableSummary : IBIRDModel
    {
        string styleClass { get; set; }
        TableSummaryPosition position { get; set; }
        ITableTotal total { get; set; }
    }
}
