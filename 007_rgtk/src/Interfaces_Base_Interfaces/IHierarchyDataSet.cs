/*
 * Pairs a flat data set with hierarchies and measure columns and builds a data tree from them. It
 * can produce rectangular data sets for the current drill state or for a crosstab.
 */
namespace GTL_commons_Interfaces { 
  public interface IHierarchyDataSet {
    void cleanup();
    IDataTreeNode getDataTreeRoot();
    System.Collections.Generic.List<IHierarchy> getHierarchies();
    System.Collections.Generic.List<IColumn> getMeasureColumns();
    IHierarchy getHierarchyForName(string name);
    void setDataSet(IDataSet data);
    IDataSet getDataSet();
    bool requiresAdditionalData();
    void renameLevelColumns(IDataSet liveData);
    void refreshDataTree();
    System.Collections.Generic.List<int> getSourceToSummarizedIndices();
    IDataSet getCurrentDrillStateRectangularDataSet();
    /// <summary>
    /// Takes twelve arguments. These are the row and column hierarchy names and the measure names,
    /// then eight flags pairing each row and column subtotal and total with a front flag, and
    /// finally a sort context.
    /// </summary>
    IDataSet getCurrentRectangularDataSetForCrossTab(string rowHierarchyName, string colHierarchyName, System.Collections.Generic.List<string> measureColumnNames, bool rowSubTotal, bool rowSubTotalFront, bool colSubTotal, bool colSubTotalFront, bool rowTotal, bool rowTotalFront, bool colTotal, bool colTotalFront, IDataTreeSortContext sortContext);
  }
}
