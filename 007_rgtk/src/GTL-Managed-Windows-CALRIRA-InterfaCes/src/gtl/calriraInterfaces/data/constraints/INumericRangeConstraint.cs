/*
 * Declares a numeric range constraint limited by a maximum digit count and an integer-only flag.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface INumericRangeConstraint : IAbstractRangeConstraintType, IAbstractConstraintType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        int maxDigits { get; set; }

        bool integerOnly { get; set; }
    }
}
