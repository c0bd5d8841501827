/*
 * Gives a sort state, and a list of sorted int indices for a given data tree node.
 */
namespace GTL_commons_Interfaces { 
  public interface IDataTreeSortContext {
    void cleanup();
    ISortState getSortState();
    System.Collections.Generic.List<int> getSortedIndicesForDataTreeNode(IDataTreeNode node);
  }
}
