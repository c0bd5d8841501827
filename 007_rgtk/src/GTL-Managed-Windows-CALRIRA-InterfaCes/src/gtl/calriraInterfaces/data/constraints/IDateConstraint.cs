/*
 * Declares a date value constraint that adds a RelativeAllowed setting to the abstract value
 * constraint.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDateConstraint : IAbstractValueConstraintType, IAbstractConstraintType, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        RelativeAllowed relativeAllowed { get; set; }
    }
}
