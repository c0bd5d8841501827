/*
 * Declares a number value whose type and value are both kept as strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface INumberValue : IAbstractValueType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string type { get; set; }

        string value { get; set; }
    }
}
