/*
 * Declares a single date value with a GARRETRAType, a bin unit and the value held as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDateValue : IAbstractValueType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        GARRETRAType garretraType { get; set; }

        BinUnit binUnit { get; set; }

        string value { get; set; }
    }
}
