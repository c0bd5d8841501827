/*
 * Value type wrapping a single settable string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IStringValue : IAbstractValueType
    {
        string value { get; set; }
    }
}
