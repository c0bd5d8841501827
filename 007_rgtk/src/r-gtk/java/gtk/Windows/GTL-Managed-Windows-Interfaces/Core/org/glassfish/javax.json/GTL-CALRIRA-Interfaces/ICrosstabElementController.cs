// CALRIRA model ICrosstabElementController interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Controller for a crosstab: it returns the model, accepts a report controller, reads
    /// hierarchies and classification variable names from a result, hands out style chains per
    /// region, and drives interactions and tooltips.
    /// </summary>
    public interface ICrosstabElementController : IDataVisualElementController, IRendererManagerController
    {
        ICrosstabElement getModel();

        void setReportController( IReportController reportController );

        List<string> getClassificationVariableNames( ICrosstabElement element, IResult result );

        List<IHierarchy> getHierarchiesFromCrosstabElement( ICrosstabElement crosstab, IResult result );

        string getRowHierarchyName();

        string getColumnHierarchyName();

        IStyleChain getTableStyleChain();

        IStyleChain getRowHeaderStyleChain();

        IStyleChain getColumnHeaderStyleChain();

        IStyleChain getMeasureHeaderStyleChain();

        IStyleChain getTotalStyleChain();

        IStyleChain getSubtotalStyleChain();

        IStyleChain getSelectedStyleChain();

        IStyleChain getBrushStyleChain();
        
        void triggerInteractions();

        void triggerInteractionsForExcludeAll();

        /// <summary>
        /// Builds a display IRule from one column of a data set.
        /// </summary>
        IRule generateDisplayRule( IDataSet dataSet, IColumn column );
        void hideTooltip();
        
        /// <summary>
        /// showTooltip has three overloads: by data tree node or by plain label, with ignoreLinks
        /// optional for nodes but required for labels; each takes x and y as ints.
        /// </summary>
        void showTooltip( IDataTreeNode dataTreeNode, string variableName, int x, int y );
        
        void showTooltip( string label, string variableName, int x, int y, bool ignoreLinks );
        
        void showTooltip( IDataTreeNode dataTreeNode, string variableName, int x, int y, bool ignoreLinks );
    }
}
