namespace GTL_gtl_Interfaces { 
  /**
   * \ingroup GtlDefs
   * Specifies where ticks are positioned in relation to axis boundaries.
   */
  public enum AxisTickStyle
  {
    OUTSIDE,
    INSIDE,
    ACROSS,
    INVALID
  };
}
