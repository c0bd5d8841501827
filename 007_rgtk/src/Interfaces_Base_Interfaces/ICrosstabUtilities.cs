/*
 * Declares helpers for laying out a crosstab. Row and column header cells are built from a data
 * tree's leaf nodes and root, and flat column positions are mapped to category and measure
 * indices.
 */
namespace GTL_commons_Interfaces { 
  public interface ICrosstabUtilities {
    void cleanup();
    System.Collections.Generic.List<IDataTreeNodeCell> getRowTuples(System.Collections.Generic.List<IDataTreeNode> leafNodes, IDataTreeNode rootNode, int rowIndex, bool shouldIncludeSubtotalLabel, IDataTreeSortContext sortContext);
    System.Collections.Generic.List<IDataTreeNodeCell> getColumnTuples(System.Collections.Generic.List<IDataTreeNode> leafNodes, IDataTreeNode rootNode, System.Collections.Generic.List<IColumn> measureColumns, int columnIndex, bool shouldIncludeSubtotalLabel);
    /// <summary>
    /// Both index helpers take the measure count together with a flat category column index.
    /// </summary>
    int getMeasureIndexForColumn(int categoryColumnIndex, int measureCount);
    int getColumnCatagoryIndex(int categoryColumnIndex, int measureColumnIndex, int measureCount);
  }
}
