/*
 * Declares a date range constraint that adds a RelativeAllowed setting and a date type string to
 * the abstract range constraint.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDateRangeConstraint : IAbstractRangeConstraintType, IAbstractConstraintType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        RelativeAllowed relativeAllowed { get; set; }

        string dateType { get; set; }
    }
}
