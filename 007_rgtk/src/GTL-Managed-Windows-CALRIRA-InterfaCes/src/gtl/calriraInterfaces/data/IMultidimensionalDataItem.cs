/*
 * Declares a data item that refers to another data item as its base item.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMultidimensionalDataItem : IDataItem, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataItem baseItem { get; set; }
    }
}
