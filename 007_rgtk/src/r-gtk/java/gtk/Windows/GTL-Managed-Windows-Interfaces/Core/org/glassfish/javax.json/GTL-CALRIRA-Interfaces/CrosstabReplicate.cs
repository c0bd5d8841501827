// CALRIRA model CrosstabReplicate enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CrosstabReplicate
    {
        NONE,
        ACROSS,
        DOWN,
        BOTH
    }
}
