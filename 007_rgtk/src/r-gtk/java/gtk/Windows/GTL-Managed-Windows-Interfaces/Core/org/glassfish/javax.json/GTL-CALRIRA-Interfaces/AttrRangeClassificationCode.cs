// CALRIRA model AttrRangeClassificationCode enum

namespace GTL_CALRIRA_Interfaces
{
    public enum AttrRangeClassificationCode
    {
        BELOW_TARGET,
        ON_TARGET,
        ABOVE_TARGET
    }
}
