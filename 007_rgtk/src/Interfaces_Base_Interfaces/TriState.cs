/*
 * Three-way setting: false, true, or automatic.
 */
namespace GTL_commons_Interfaces { 
  public enum TriState {
    FALSE_STATE,
    TRUE_STATE,
    AUTOMATIC
  };
}
