// CALRIRA model DataDefinitionType enum

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// NONE is 0, so an unset field of this enum type reads as NONE.
    /// </summary>
    public enum DataDefinitionType
    {
        NONE,
        RELATIONAL,
        MULTIDIMENSIONAL,
        MAPPROVIDER,
        PLUGGABLE
    }
}
