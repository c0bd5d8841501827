/*
 * Controller for a table element: it exposes the model, the ordered table columns with their style
 * chains, and separate style chains for the table, header, total, selected and brushed states. It
 * also handles tooltips, interactions and sorting. Sorting is addressed by column name, with sort,
 * addSort, resetSort and per-column direction queries, while getSortIndicies returns the sort
 * indices as uint values.
 */
using GTL_commons_Interfaces;
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITableElementController : IDataVisualElementController
    {
        ITableElement getModel();
        List<ITableColumn> getOrderedTableColumns();
        List<IStyleChain> getOrderedTableColumnStyleChains();
        IStyleChain getTableStyleChain();
        IStyleChain getTableHeaderStyleChain();
        IStyleChain getTotalStyleChain();
        IStyleChain getSelectedStyleChain();
        IStyleChain getBrushStyleChain();
        void triggerInteractions();
        GTL_commons_Interfaces.IRule generateDisplayRule(ITableColumn tableColumn);
        void showTooltip(string label, int x, int y, bool ignoreLinks);
        /// <summary>
        /// Overload that builds the tooltip from pick result entries rather than from a label
        /// string; both take x, y and an ignoreLinks flag.
        /// </summary>
        void showTooltip(List<IPickResultEntryInfo> infoEntries, int x, int y, bool ignoreLinks);
        void showSparkLineTooltip(int row, int column, int x, int y, bool ignoreLinks);
        List<uint> getSortIndicies();
        void sort(string columnName, GTL_commons_Interfaces.SortDirection direction);
        /// <summary>
        /// makePrimarySort decides whether the added column sort becomes the primary one reported
        /// by getPrimarySortColumnName.
        /// </summary>
        void addSort(string columnName, GTL_commons_Interfaces.SortDirection direction, bool makePrimarySort);
        void hideTooltip();
        string getTotalLabelForColumn(string columnName);
        GTL_commons_Interfaces.SortDirection getSortDirectionForColumn(string columnName);
        string getPrimarySortColumnName();
        void resetSort();
        bool isSortEnabled();
    }
}
