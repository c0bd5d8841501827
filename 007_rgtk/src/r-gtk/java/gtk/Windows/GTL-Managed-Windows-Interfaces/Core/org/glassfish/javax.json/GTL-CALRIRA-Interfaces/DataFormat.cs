// CALRIRA model DataFormat enum

namespace GTL_CALRIRA_Interfaces
{
    public enum DataFormat
    {
        NONE,
        CSV
    }
}
