// CALRIRA model FlowLayoutDirection enum

namespace GTL_CALRIRA_Interfaces
{
    public enum FlowLayoutDirection
    {
        ROWWISE,
        COLUMNWISE
    }
}
