/*
 * Combines a column and a variable. For each uint index it gives source row indices, row and
 * column expand levels, and level intersections.
 */
namespace GTL_commons_Interfaces { 
  public interface IOlapColumn : IColumn, IVariable {
    System.Collections.Generic.List<int> getSourceRowIndexAtIndex(uint index);
    ILevel getRowExpandLevel(uint index);
    ILevel getColumnExpandLevel(uint index);
    System.Collections.Generic.List<string> getLevelIntersections(uint index);
  }
}
