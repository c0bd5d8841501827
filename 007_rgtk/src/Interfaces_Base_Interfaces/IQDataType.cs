/*
 * Lists four data shapes: multidimensional or two-dimensional, each plain or embedded.
 */
namespace GTL_commons_Interfaces { 
  public enum IQDataType {
    MULTIDIMENSIONAL,
    TWODIMENSIONAL,
    MULTIDIMENSIONALEMBEDDED,
    TWODIMENSIONALEMBEDDED
  };
}
