/*
 * Holds sort settings for each axis. Each axis can have a dimensional sort, a list of measure
 * sorts and a list of relational sorts. Flags report which kinds are present, and the state
 * exposes relational sort indices and a data tree sort context.
 */
namespace GTL_commons_Interfaces { 
  //! Interface defining various different types of sorting context
  public interface ISortState {
    void cleanup();
    bool hasRelationalSortStatement();
    bool hasDimensionalSortStatement();
    /// <summary>
    /// Relational sort indices are uint, unlike the int indices of IDataTreeSortContext.
    /// </summary>
    System.Collections.Generic.List<uint> getRelationalSortIndices();
    IDataTreeSortContext getDataTreeSortContext();
    IDimensionalSortContext getDimensionalSortForAxis(AxisDimension axis);
    void setDimensionalSortForAxis(AxisDimension axis, IDimensionalSortContext context);
    /// <summary>
    /// Sets the sort for one category hierarchy on an axis.
    /// </summary>
    void setCategorySortForAxis(AxisDimension axis, IHierarchy hierarchy, IHierarchySortContext sort);
    System.Collections.Generic.List<IMeasureSortContext> getMeasureSortsForAxis(AxisDimension axis);
    void setMeasureSortsForAxis(AxisDimension axis, System.Collections.Generic.List<IMeasureSortContext> sorts);
    /// <summary>
    /// The single-sort setters take a shouldMakePrimary flag, which the list setters do not.
    /// </summary>
    void setMeasureSortForAxis(AxisDimension axis, IMeasureSortContext sort, bool shouldMakePrimary);
    System.Collections.Generic.List<ISortContext> getRelationalSortsForAxis(AxisDimension axis);
    void setRelationalSortsForAxis(AxisDimension axis, System.Collections.Generic.List<ISortContext> sorts);
    void setRelationalSortForAxis(AxisDimension axis, ISortContext sort, bool shouldMakePrimary);
  }
}
