namespace GTL_gtl_Interfaces { 
  /**
   * \ingroup GtlDefs
   * Enumerates particular methodology for determining space between axis start and end tick values.
   */
  public enum AxisOffsetType
  {
    //! Auto is often a 5% while autocompress prefers universal compact ticks beyond a specific level/rules.
    AUTO,//more commonly used
    /// <summary>
    /// Members take implicit values 0, 1, 2; reordering them changes these numbers.
    /// </summary>
    AUTOCOMPRESS,
    NUMBER
  };
}
