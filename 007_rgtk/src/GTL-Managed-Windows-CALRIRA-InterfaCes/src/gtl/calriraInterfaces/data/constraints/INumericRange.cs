/*
 * Declares a numeric range with a string type, a minimum and a maximum, plus a flag for each bound
 * that says whether it is inclusive.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface INumericRange : IAbstractValueType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string type { get; set; }

        string min { get; set; }

        string max { get; set; }

        bool minInclusive { get; set; }

        bool maxInclusive { get; set; }
    }
}
