/*
 * Declares a named lookup that refers to a data item and to an external source string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ILookup : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        IDataItem dataItem { get; set; }

        string externalSource { get; set; }
    }
}
