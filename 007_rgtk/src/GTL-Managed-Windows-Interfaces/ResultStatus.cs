/*
 * Result outcomes NONE, SUCCESS, LIMITED and FAILURE, numbered 0 to 3.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum ResultStatus
    {
        NONE,
        SUCCESS,
        LIMITED,
        FAILURE
    }
}
