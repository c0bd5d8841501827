namespace GTL_commons_Interfaces { 
  /// <summary>
  /// Describes a named table of columns that dispatches events. Columns can be looked up by name,
  /// label or index, or taken as number-only or string-only subsets. Rows carry selection and
  /// exclusion state, and cells can be read as formatted text.
  /// </summary>
  public interface IDataSet : IEventDispatcher {
    string getName();
    void setName(string name);
    /// <summary>
    /// Column and row counts are unsigned, while the index parameters used for access are int.
    /// </summary>
    uint getNumberOfColumns();
    uint getNumberOfRows();
    System.Collections.Generic.List<IColumn> getColumns();
    System.Collections.Generic.List<IColumn> getNumberColumns();
    System.Collections.Generic.List<IColumn> getStringColumns();
    IColumn getColumnWithName(string name);
    IColumn getColumnWithLabel(string label);
    IColumn getColumnAtIndex(int index);
    void addColumn(IColumn column);
    void setColumns(System.Collections.Generic.List<IColumn> columns);
    void setColumnAtIndex(IColumn column, int index);
    void update();
    string getFormattedValueAtIndex(int rowIndex, int columnIndex);
    int getSortIndexForString(string value);
    IRowStates getRowStates();
    void print();
    /// <summary>
    /// Takes the number of rows to print, unlike print, which takes no argument.
    /// </summary>
    void printTable(int numberOfRowsToPrint);
  }
}
