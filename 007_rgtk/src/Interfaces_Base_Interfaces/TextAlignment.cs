/*
 * Horizontal text alignment: left, center or right.
 */
namespace GTL_commons_Interfaces { 
  public enum TextAlignment {
    LEFT,
    CENTER,
    RIGHT
  };
}
