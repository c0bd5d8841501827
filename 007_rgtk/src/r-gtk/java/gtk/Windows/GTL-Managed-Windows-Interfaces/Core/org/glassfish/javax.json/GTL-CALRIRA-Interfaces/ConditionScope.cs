// CALRIRA model ConditionScope enum

namespace GTL_CALRIRA_Interfaces
{
    public enum ConditionScope
    {
        GLOBAL,
        LOCAL
    }
}
