namespace GTL_commons_Interfaces { 
  //! base interface for all sort context, ex. data sorting, tree sorting, etc..
  public interface ISortContext {
    void cleanup();
    SortDirection getDirection();
    void setDirection(SortDirection direction);
    SortPreprocessing getPreprocessing();
    void setPreprocessing(SortPreprocessing preprocessing);
    string getColumnName();
    void setColumnName(string columnName);
    string getRawColumnName();
    void setRawColumnName(string rawColumnName);
  };
}
