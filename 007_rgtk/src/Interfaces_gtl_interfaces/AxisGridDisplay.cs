namespace GTL_gtl_Interfaces { 
  /**
   * \ingroup GtlDefs
   * Indicates from user perspective how to apply primary and secondary axis grid line rendering.
   */
  public enum AxisGridDisplay
  {
    AUTO_ON,
    AUTO_OFF,
    ON,
    OFF
  };
}
