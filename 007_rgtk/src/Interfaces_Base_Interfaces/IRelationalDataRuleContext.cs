namespace GTL_commons_Interfaces { 
  //! Represents rule execution context when row and column is already set and fixed (like in a table cell).
  public interface IRelationalDataRuleContext : IDataRuleContext, IRuleContext {
    IDataSet getDataSet();
    void setDataSet(IDataSet dataSet);
    int getRowIndex();
    void setRowIndex(int rowIndex);
    int getColumnIndex();
    void setColumnIndex(int columnIndex);
    void setRowAndColumnIndices(int row, int col);
  }
}
