/*
 * Declares a sort member that also names a variable.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDefinedSortMember : ISortMember, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string variable { get; set; }
    }
}
