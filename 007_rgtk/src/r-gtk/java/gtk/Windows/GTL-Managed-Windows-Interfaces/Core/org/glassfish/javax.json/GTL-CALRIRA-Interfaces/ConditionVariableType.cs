// CALRIRA model ConditionVariableType enum

namespace GTL_CALRIRA_Interfaces
{
    public enum ConditionVariableType
    {
        NUMERIC,
        STRING
    }
}
