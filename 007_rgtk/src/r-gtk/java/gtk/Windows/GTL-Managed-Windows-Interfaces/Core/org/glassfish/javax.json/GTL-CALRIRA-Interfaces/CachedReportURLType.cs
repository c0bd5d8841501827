// CALRIRA model CachedReportURLType enum

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Members take implicit values 0 through 7 in declaration order, with REPORT as the default.
    /// </summary>
    public enum CachedReportURLType
    {
        REPORT,
        DATA,
        IMAGE,
        XML,
        CSS,
        STP,
        PACKAGE,
        REQUERY
    }
}
