/*
 * Text decoration: none or underline.
 */
namespace GTL_commons_Interfaces { 
  public enum TextDecoration {
    NONE,
    UNDERLINE
  };
}
