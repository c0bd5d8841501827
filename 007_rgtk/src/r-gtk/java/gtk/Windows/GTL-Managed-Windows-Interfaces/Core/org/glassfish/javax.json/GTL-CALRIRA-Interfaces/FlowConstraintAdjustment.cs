// CALRIRA model FlowConstraintAdjustment enum

namespace GTL_CALRIRA_Interfaces
{
    public enum FlowConstraintAdjustment
    {
        AUTO,
        RELATIVEADJUSTMENT,
        FIXEDADJUSTMENT
    }
}
