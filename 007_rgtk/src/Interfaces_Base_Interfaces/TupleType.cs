namespace GTL_commons_Interfaces { 
  //! Enumerates tuple type data stored in cells comprising row and column axis
  public enum TupleType {
    MEASURE,
    CLASSIFICATION,
    SUBTOTAL,
    TOTAL
  }
}
