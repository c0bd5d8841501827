namespace GTL_gtl_Interfaces { 
  /**
   * \ingroup GtlDefs
   * Enumerates axis display features when using a linear axis (currently not a log axis).
   */
  public enum AxisDisplay
  {
    NONE = 0,
    LINE = 1 << 0,
    TICKS = 1 << 1,
    LABEL = 1 << 2,
    TICKVALUES = 1 << 3,
    AXISGUI = 1 << 4,
    STANDARD = 0xF,
    ALL = 0x1F
  };
}
