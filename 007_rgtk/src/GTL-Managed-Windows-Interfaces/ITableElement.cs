/*
 * Table visual model: a data definition plus a primary one, replication, row or column style
 * precedence, visible row and column counts, cell spacing and padding as dimensions, an aggregate
 * flag, labels, a summary, nested column and row groups, and a row number.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITableElement : IVisualElement
    {
        IDataDefinition dataDefinition { get; set; }
        IDataDefinition primaryDataDefinition { get; set; }
        TableReplicate replicate { get; set; }
        TableStylePrecedence stylePrecedence { get; set; }
        int visibleRows { get; set; }
        int visibleColumns { get; set; }
        GTL_commons_Interfaces.IDimension cellSpacing { get; set; }
        GTL_commons_Interfaces.IDimension cellPadding { get; set; }
        bool aggregate { get; set; }
        List<ITableLabel> labels { get; set; }
        ITableSummary summary { get; set; }
        ITableColumns columns { get; set; }
        ITableRows rows { get; set; }
        ITableRowNumber rowNumber { get; set; }
    }
}
