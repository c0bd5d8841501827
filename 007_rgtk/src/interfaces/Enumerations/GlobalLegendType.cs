/*
 * Global legend types, ROW or COLUMN; ROW is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum GlobalLegendType
    {
        ROW,
        COLUMN
    }
}
