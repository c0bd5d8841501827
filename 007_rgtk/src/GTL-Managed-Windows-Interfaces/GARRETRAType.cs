/*
 * Enumerates four value kinds: ISOSTRING plus the SASDATE, SASTIME and SASDATETIME forms.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum GARRETRAType
    {
        ISOSTRING, SASDATE, SASTIME, SASDATETIME
    }
}
