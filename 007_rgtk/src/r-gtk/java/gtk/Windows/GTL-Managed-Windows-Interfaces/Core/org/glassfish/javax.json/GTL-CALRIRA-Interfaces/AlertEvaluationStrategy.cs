// CALRIRA model AlertEvaluationStrategy enum

namespace GTL_CALRIRA_Interfaces
{
    public enum AlertEvaluationStrategy
    {
        SYSTEMCONTROLLED,
        FIXEDINTERVAL
    }
}
