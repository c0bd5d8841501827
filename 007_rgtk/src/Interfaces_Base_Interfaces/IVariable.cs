/*
 * Describes a data variable by name, label, format name, data type and aggregation statistic. It
 * also offers number, string and date-time checks and a text description.
 */
namespace GTL_commons_Interfaces { 
  public interface IVariable {
    void cleanup();
    DataType getDataType();
    void setDataType(DataType dataType);
    string getName();
    void setName(string name);
    string getLabel();
    void setLabel(string label);
    string getFormatName();
    void setFormatName(string formatName);
    /// <summary>
    /// The aggregation is one of the StatisticType values, which include NONE.
    /// </summary>
    StatisticType getAggregation();
    void setAggregation(StatisticType aggregation);
    bool isNumber();
    bool isString();
    bool isDateTime();
    string description();
  }
}
