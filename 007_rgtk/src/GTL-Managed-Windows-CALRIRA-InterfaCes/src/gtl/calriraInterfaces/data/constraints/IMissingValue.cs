/*
 * Declares a missing value that holds its value as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMissingValue : IAbstractValueType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string value { get; set; }
    }
}
