/*
 * Legend orders, ROW_MAJOR or COLUMN_MAJOR; ROW_MAJOR is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum LegendOrder
    {
        ROW_MAJOR,
        COLUMN_MAJOR
    }
}
