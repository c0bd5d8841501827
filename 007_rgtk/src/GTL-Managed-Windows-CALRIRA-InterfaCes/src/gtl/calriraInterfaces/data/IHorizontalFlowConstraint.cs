/*
 * Extends the horizontal constraint with a position value and separate offsetPrevious and
 * offsetNext strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IHorizontalFlowConstraint : IHorizontalConstraint, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        HorizontalFlowConstraintPosition position { get; set; }

        string offsetPrevious { get; set; }

        string offsetNext { get; set; }
    }
}
