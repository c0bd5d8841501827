/*
 * Tracks two boolean states per row, selected and excluded. Each state can be read as a bool list,
 * as a sorted set of indices, or as a count, and set for one index or for an index set.
 */
namespace GTL_commons_Interfaces { 
  public interface IRowStates {
    void cleanup();
    int getNumberOfRows();
    System.Collections.Generic.SortedSet<uint> getSelectedIndices();
    int getNumberOfSelectedIndices();
    bool areAnySelected();
    System.Collections.Generic.List<bool> getSelected();
    /// <summary>
    /// Only selection has a set-all method and a toggle method; exclusion has neither.
    /// </summary>
    void setSelectedAll(bool state);
    void setSelectedAtIndex(bool state, int index);
    /// <summary>
    /// Index sets are SortedSet of uint, while the single-index setters take an int.
    /// </summary>
    void toggleSelectedAtSpecifiedIndices(System.Collections.Generic.SortedSet<uint> indices);
    void setSelectedAtSpecifiedIndices(bool state, System.Collections.Generic.SortedSet<uint> indices);
    /// <summary>
    /// Sits beside setSelectedAtSpecifiedIndices, with the same parameters but a separate method.
    /// </summary>
    void setSelectedOnlyAtSpecifiedIndices(bool state, System.Collections.Generic.SortedSet<uint> indices);
    System.Collections.Generic.SortedSet<uint> getExcludedIndices();
    int getNumberOfExcludedIndices();
    bool areAnyExcluded();
    System.Collections.Generic.List<bool> getExcluded();
    void setExcludedAtIndex(bool state, int index);
    void setExcludedAtSpecifiedIndices(bool state, System.Collections.Generic.SortedSet<uint> indices);
    /// <summary>
    /// Mirrors the selection setters for exclusion.
    /// </summary>
    void setExcludedOnlyAtSpecifiedIndices(bool state, System.Collections.Generic.SortedSet<uint> indices);
  }
}
