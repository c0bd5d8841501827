// CALRIRA model HorizontalFlowConstraintPosition enum

namespace GTL_CALRIRA_Interfaces
{
    public enum HorizontalFlowConstraintPosition
    {
        LEFT,
        CENTER,
        RIGHT
    }
}
