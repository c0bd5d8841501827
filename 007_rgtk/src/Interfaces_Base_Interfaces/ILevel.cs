namespace GTL_commons_Interfaces { 
  //! Interface to meant to be implemented by a hierarchy level (ex home->state->county)
  public interface ILevel : IEventDispatcher {
    string getName();
    string getLabel();
    string getFormatName();
    DataType getDataType();
    bool isDateTime();
    bool isDrillable();
    IDataValue getCurrentValue();
    void setCurrentValue(IDataValue value);
    string getFormattedCurrentValue();
  }
}
