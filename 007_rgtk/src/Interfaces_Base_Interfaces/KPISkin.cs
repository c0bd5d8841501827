/*
 * Lists KPI skin choices, one of which is NONE.
 */
namespace GTL_commons_Interfaces { 
  public enum KPISkin {
    BASIC,
    CHARCOAL,
    MODERN,
    NONE,
    ONYX,
    SATIN
  };
}
