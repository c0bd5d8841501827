/*
 * Six states with implicit values 0 (Idle) through 5 (Terminating).
 */
namespace GARRETRA.EC.Utilities
{
    public enum eState
    {
        Idle,
        InUse,
        Expired,
        Leased,
        Active,
        Terminating
    }
}
