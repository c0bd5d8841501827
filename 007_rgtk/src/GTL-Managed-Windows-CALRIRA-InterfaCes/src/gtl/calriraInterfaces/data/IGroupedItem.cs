/*
 * Declares a data item that adds a grouping string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IGroupedItem : IDataItem, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string grouping { get; set; }
    }
}
