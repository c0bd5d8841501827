/*
 * Transport response model with a message, a reason and a signed return code.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITransportResponse : IBIRDModel
    {
        string message { get; set; }
        string reason { get; set; }
        TransportResponseReturnCodeType returnCode { get; set; }
    }
}
