// CALRIRA model ActionParameterValueSendAs enum

namespace GTL_CALRIRA_Interfaces
{
    public enum ActionParameterValueSendAs
    {
        RAW,
        BINNED,
        FORMATTED
    }
}
