namespace GTL_commons_Interfaces { 
  /**
   * \ingroup ENUM
   * A top or bottom vertical position
   */
  public enum VerticalPosition {
    TOP,
    BOTTOM
  };
}
