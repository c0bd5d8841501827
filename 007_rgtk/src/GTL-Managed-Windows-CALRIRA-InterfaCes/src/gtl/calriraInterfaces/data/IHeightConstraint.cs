/*
 * Declares a height constraint whose height is kept as a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IHeightConstraint : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string height { get; set; }
    }
}
