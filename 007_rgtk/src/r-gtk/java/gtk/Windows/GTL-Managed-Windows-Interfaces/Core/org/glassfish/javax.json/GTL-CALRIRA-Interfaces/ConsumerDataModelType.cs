// CALRIRA model ConsumerDataModelType enum

namespace GTL_CALRIRA_Interfaces
{
    public enum ConsumerDataModelType
    {
        DETAIL,
        AGGREGATED
    }
}
