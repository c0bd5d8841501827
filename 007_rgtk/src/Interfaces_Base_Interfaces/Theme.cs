namespace GTL_commons_Interfaces { 
  /**
  \ingroup Color_Defs
  Specifies a dark or light theme.
  */
  public enum Theme {
    DARK,
    LIGHT
  };
}
