/*
 * KPI label content kinds: a title or a value.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum KPILabelType
    {
        TITLE, VALUE
    }
}
