/*
 * Text wrapping mode: none or normal.
 */
namespace GTL_commons_Interfaces { 
  public enum WrapText {
    NONE,
    NORMAL
  };
}
