// CALRIRA model CALRIRADataLayout enum

namespace GTL_CALRIRA_Interfaces
{
    public enum CALRIRADataLayout
    {
        NONE,
        MINIMAL,
        PARTIALLYAGGREGATED,
        ROLLUP,
        DETAIL
    }
}
