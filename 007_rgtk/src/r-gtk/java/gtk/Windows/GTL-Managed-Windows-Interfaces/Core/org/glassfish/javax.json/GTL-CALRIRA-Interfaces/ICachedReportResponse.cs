// CALRIRA model ICachedReportResponse interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Transport response that carries a single cached report as its payload.
    /// </summary>
    public interface ICachedReportResponse : ITransportResponse
    {
        ICachedReport cachedReport
        {
            get;
            set;
        }
    }
}
