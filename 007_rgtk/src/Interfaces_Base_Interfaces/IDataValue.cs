/*
 * Describes one data value. It holds a number, or a string with its index, together with formatted
 * text, missing and all-others flags, and can aggregate components into totals.
 */
namespace GTL_commons_Interfaces { 
  public interface IDataValue {
    void cleanup();
    int getStringIndex();
    void setStringIndex(int stringIndex);
    double getNumericValue();
    void setNumericValue(double numericValue);
    string getFormattedValue();
    void setFormattedValue(string formattedValue);
    bool isString();
    bool isMissing();
    bool isAllOthers();
    string getStringValue();
    /// <summary>
    /// Sets the string and its index together in one call.
    /// </summary>
    void setStringValue(string value, int index);
    void aggregate(System.Collections.Generic.List<IDataValue> totals, System.Collections.Generic.List<IDataValue> component);
    string getDescription();
  }
}
