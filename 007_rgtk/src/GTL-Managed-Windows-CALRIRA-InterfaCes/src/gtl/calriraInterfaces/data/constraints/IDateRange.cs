/*
 * Declares a date range value with a GARRETRAType, a bin unit, and minimum and maximum bounds held
 * as strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDateRange : IAbstractValueType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        GARRETRAType garretraType { get; set; }

        BinUnit binUnit { get; set; }

        string max { get; set; }

        string min { get; set; }
    }
}
