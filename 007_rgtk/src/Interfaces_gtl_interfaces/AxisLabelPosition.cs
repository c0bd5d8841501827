namespace GTL_gtl_Interfaces { 
  /**
   * \ingroup GtlDefs
   * Enumerates how to position multiple lines of tick labels relative to whole text block height.
   */
  public enum AxisLabelPosition
  {
    TOP,
    CENTER,
    BOTTOM,
    LEFT,
    RIGHT
  };
}
