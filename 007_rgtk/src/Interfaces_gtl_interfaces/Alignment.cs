namespace GTL_gtl_Interfaces { 
  /** 
   * \ingroup GtlDefs
   * Enumerates options for positioning widget in relation to available space.
   * Ex. Widget is aligned to the bottom of the parent widget
   */
  public enum Alignment
  {
    TOP,
    LEFT,
    RIGHT,
    BOTTOM
  };
}
