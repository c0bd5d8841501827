/*
 * Return codes pinned explicitly from -3 to 2, with SUCCESS at 0 and FAILED at -1.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum TransportResponseReturnCodeType
    {
        NOTINWHITELIST = -3,
        BLACKLISTING = -2,
        FAILED = -1,
        SUCCESS = 0,
        WARNING = 1,
        NOTFOUND = 2
    }
}
