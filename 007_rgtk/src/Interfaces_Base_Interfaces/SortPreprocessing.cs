/*
 * Lists sort preprocessing choices: none, raw, binned, formatted or custom.
 */
namespace GTL_commons_Interfaces { 
  public enum SortPreprocessing {
    NONE,
    RAW,
    BINNED,
    FORMATTED,
    CUSTOM
  };
}
