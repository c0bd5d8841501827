/*
 * Describes one node of a tree that groups data by category values. Each node keeps a value and
 * its formatted text, its children, and per-measure aggregators, values and names. It also keeps a
 * vector of row indices. Navigation goes up to the parent, to a parent at a given level or to the
 * root. It goes down to children at a level or to all leaves, and can return a unique node path or
 * resolve a node from a path of child nodes.
 */
namespace GTL_commons_Interfaces { 
  public interface IDataTreeNode {
    void cleanup();
    string getFormattedValue();
    void setFormattedValue(string formattedValue);
    IDataValue getValue();
    void setValue(IDataValue value);
    System.Collections.Generic.List<IDataTreeNode> getChildren();
    void setChildren(System.Collections.Generic.List<IDataTreeNode> children);
    System.Collections.Generic.List<IAggregator> getMeasureAggregators();
    void setMeasureAggregators(System.Collections.Generic.List<IAggregator> measureAggregators);
    System.Collections.Generic.List<IDataValue> getMeasureValues();
    void setMeasureValues(System.Collections.Generic.List<IDataValue> measureValues);
    System.Collections.Generic.List<string> getMeasureNames();
    void setMeasureNames(System.Collections.Generic.List<string> measureNames);
    /// <summary>
    /// Row indices are kept as an int list on the node itself.
    /// </summary>
    System.Collections.Generic.List<int> getRowIndexVector();
    void setRowIndexVector(System.Collections.Generic.List<int> rowIndexVector);
    /// <summary>
    /// Depth and level are separate unsigned values.
    /// </summary>
    uint getDepth();
    uint getLevel();
    bool isLeaf();
    bool isRoot();
    bool isLastChild();
    bool isFirstChild();
    bool isCollapsed();
    uint getNumberOfChildren();
    uint getNumberOfMeasures();
    void addChild(IDataTreeNode node);
    void removeChild(IDataTreeNode child);
    /// <summary>
    /// Finds a child node by a formatted value string, not by an IDataValue.
    /// </summary>
    IDataTreeNode getChildForFormattedValue(string value);
    IDataTreeNode getParent();
    IDataTreeNode getParentNodeAtLevel(uint level);
    IDataTreeNode getRoot();
    System.Collections.Generic.List<IDataTreeNode> getLeafNodes();
    System.Collections.Generic.List<IDataTreeNode> getUniqueNodePath();
    System.Collections.Generic.List<IDataTreeNode> getChildNodesAtLevel(uint level);
    /// <summary>
    /// Overload of getUniqueNodePath that takes a level argument.
    /// </summary>
    System.Collections.Generic.List<IDataTreeNode> getUniqueNodePath(uint level);
    /// <summary>
    /// Takes a list of child nodes as a path and returns a single node.
    /// </summary>
    IDataTreeNode getNodeFromChildNodePath(System.Collections.Generic.List<IDataTreeNode> childeNodePath);
  }
}
