/*
 * Lists sort orders: data order, ascending and descending.
 */
namespace GTL_commons_Interfaces { 
  public enum SortDirection {
    DATA,
    ASCENDING,
    DESCENDING
  };
}
