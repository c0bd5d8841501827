/*
 * Adds, on top of the base sort settings, a separate hierarchy sort context for each category
 * hierarchy.
 */
namespace GTL_commons_Interfaces { 
  public interface IDimensionalSortContext : ISortContext {
    IHierarchySortContext getSortForCategory(IHierarchy category);
    void setSortForCategory(IHierarchy category, IHierarchySortContext sort);
  }
}
