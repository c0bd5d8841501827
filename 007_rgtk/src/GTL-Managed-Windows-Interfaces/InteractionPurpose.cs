/*
 * Two interaction roles: SOURCE (0) and TARGET (1).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum InteractionPurpose
    {
        SOURCE, TARGET
    }
}
