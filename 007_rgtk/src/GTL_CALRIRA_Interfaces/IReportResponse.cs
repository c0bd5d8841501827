/*
 * A transport response that also carries the report's metadata.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IReportResponse : ITransportResponse
    {
        IReportMetaData reportMetaData { get; set; }
    }
}
