// CALRIRA model CALRIRADataType enum

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// NONE is declared first, so it is the default value 0 of this enum.
    /// </summary>
    public enum CALRIRADataType
    {
        NONE,
        DOUBLE,
        INT,
        DATE,
        TIME,
        DATETIME,
        STRING
    }
}
