namespace GTL_commons_Interfaces { 
  //! Specifies how to connect line points.
  public enum LineInterpolation {
    NONE,
    SPLINE
  }
}
