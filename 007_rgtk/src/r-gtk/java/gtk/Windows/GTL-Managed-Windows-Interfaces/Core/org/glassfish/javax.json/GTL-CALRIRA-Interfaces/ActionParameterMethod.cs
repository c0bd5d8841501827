// CALRIRA model ActionParameterMethod enum

namespace GTL_CALRIRA_Interfaces
{
    public enum ActionParameterMethod
    {
        APPEND,
        SUBSTITUTE
    }
}
