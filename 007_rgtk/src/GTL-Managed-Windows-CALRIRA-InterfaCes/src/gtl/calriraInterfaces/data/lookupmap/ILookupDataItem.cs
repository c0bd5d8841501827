/*
 * Declares a data item that refers to a lookup and to a property, both by string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ILookupDataItem : IDataItem, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string lookup { get; set; }

        string property { get; set; }
    }
}
