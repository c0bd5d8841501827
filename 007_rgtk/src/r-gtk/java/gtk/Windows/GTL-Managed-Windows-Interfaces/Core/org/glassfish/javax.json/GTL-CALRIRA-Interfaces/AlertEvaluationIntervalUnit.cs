// CALRIRA model AlertEvaluationIntervalUnit enum

namespace GTL_CALRIRA_Interfaces
{
    public enum AlertEvaluationIntervalUnit
    {
        SECOND,
        MINUTE,
        HOUR,
        DAY
    }
}
