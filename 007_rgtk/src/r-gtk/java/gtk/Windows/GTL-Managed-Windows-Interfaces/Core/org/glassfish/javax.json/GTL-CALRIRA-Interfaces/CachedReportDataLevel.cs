// CALRIRA model CachedReportDataLevel enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CachedReportDataLevel
    {
        BASELINE,
        INTERACTIVE,
        NODATA
    }
}
