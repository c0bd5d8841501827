namespace GTL_commons_Interfaces { 
  /**
   * A class for handling information regarding GARRETRA formats. 
   */
  public interface IFormatterFactory {
    void cleanup();
    IFormatterFactory getSharedInstance();
    IFormatter getFormatterForFormatName(string formatName);
    IFormatter getDefaultNumericFormatter();
  }
}
