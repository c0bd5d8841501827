// CALRIRA model GraphConditionVisualType enum

namespace GTL_CALRIRA_Interfaces
{
    public enum GraphConditionVisualType
    {
        UNSPECIFIED,
        RANGEATTRMAPVIEW
    }
}
