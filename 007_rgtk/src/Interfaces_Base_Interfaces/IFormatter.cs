namespace GTL_commons_Interfaces { 
  public interface IFormatter {
    void cleanup();
    string getFormatName();
    void setFormatName(string formatName);
    int getWidth();
    void setWidth(int width);
    int getDecimalWidth();
    void setDecimalWidth(int decimalWidth);
    /**
     * An internal date types need to provide their background number values as formatted strings.
     * This method determines if any given Formatter represents an internal date format.
     */
    bool isDateFormat();
    bool isTimeFormat();
    bool isDateTimeFormat();
    bool isNumericFormat();
    bool isCharacterFormat();
    bool isUDF();
    bool isDecimalWidthSupported();
    string format(double value);
    string format(string value);
  }
}
