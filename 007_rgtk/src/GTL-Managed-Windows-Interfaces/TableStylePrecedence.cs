namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Chooses whether row or column styling takes precedence in a table.
    /// </summary>
    public enum TableStylePrecedence
    {
        ROW, COLUMN
    }
}
