/*
 * Lists aggregation statistics, from sum to count distinct, ending with NONE.
 */
namespace GTL_commons_Interfaces { 
  public enum StatisticType {
    SUM,
    FREQUENCY,
    MEAN,
    PERCENT,
    FIRST,
    MIN,
    MAX,
    MEDIAN,
    FREQUENCY_WITH_MISSING,
    COUNT_DISTINCT,
    NONE
  };
}
