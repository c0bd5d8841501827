namespace GTL_commons_Interfaces { 
  //! Enumerates severity level categories with a final fatal category that can be used to prevent further execution.
  public enum WarningLevel {
    INFO_LEVEL,
    WARNING_LEVEL,
    ERROR_LEVEL,
    FATAL_LEVEL
  };
}
