/*
 * Describes one header cell made from a data tree node: its label, span and level, its cell type,
 * first-child and last-child flags, and the node it came from.
 */
namespace GTL_commons_Interfaces { 
  public interface IDataTreeNodeCell {
    void cleanup();
    string getLabel();
    void setLabel(string label);
    int getSpan();
    void setSpan(int span);
    int getLevel();
    void setLevel(int level);
    DataTreeNodeCellType getType();
    void setType(DataTreeNodeCellType type);
    bool getIsLastChild();
    void setIsLastChild(bool isLastChild);
    bool getIsFirstChild();
    void setIsFirstChild(bool isFirstChild);
    /// <summary>
    /// Has its own setter, apart from the first-child flag, so the two can be set independently.
    /// </summary>
    bool getIsRenderAsFirstChild();
    void setIsRenderAsFirstChild(bool isRenderAsFirstChild);
    IDataTreeNode getNode();
    void setNode(IDataTreeNode node);
  };
}
