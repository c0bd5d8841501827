/*
 * Adds, on top of the base sort settings, a separate sort context for each level of a hierarchy.
 */
namespace GTL_commons_Interfaces { 
  public interface IHierarchySortContext : ISortContext {
    ISortContext getSortForLevel(ILevel level);
    void setSortForLevel(ILevel level, ISortContext sort);
  }
}
