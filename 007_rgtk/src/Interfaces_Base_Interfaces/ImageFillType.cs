namespace GTL_commons_Interfaces { 
  /**
  \ingroup Color_Defs
  Specifies a type of image fill for styling default background.
  **/
  public enum ImageFillType {
    PATTERN,
    GRADIENT,
    IMAGE
  };
}
