/*
 * Declares a horizontal constraint that holds one offset, stored as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IHorizontalConstraint : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string offset { get; set; }
    }
}
