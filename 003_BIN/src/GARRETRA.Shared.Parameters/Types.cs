namespace GARRETRA.Shared.Parameters
{
    /// <summary>The value types of a parameter (prompt).</summary>
    public enum Types
    {
        Unknown,
        String,
        Integer,
        Numeric,
        Date,
        DateTime,
        Time,
        VariableName
    }
}
