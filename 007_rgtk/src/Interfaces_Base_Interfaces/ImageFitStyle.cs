/*
 * Lists ways to fit an image: scale, tile, center, position, or anchor to an edge or corner.
 */
namespace GTL_commons_Interfaces { 
  public enum ImageFitStyle {
    SCALE,
    TILE,
    CENTER,
    POSITION,
    TOP,
    BOTTOM,
    LEFT,
    RIGHT,
    TOPLEFT,
    TOPRIGHT,
    BOTTOMLEFT,
    BOTTOMRIGHT
  };
}
