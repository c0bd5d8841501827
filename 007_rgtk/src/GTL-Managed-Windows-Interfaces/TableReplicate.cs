/*
 * Table replication direction: none, across, down or both.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum TableReplicate
    {
        NONE, ACROSS, DOWN, BOTH
    }
}
