/*
 * Declares a hierarchy level that wraps a single data item reference.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataSourceLevel : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataItem dataItem { get; set; }
    }
}
