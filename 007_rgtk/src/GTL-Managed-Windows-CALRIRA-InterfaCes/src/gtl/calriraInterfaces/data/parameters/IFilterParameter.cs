/*
 * Declares a named filter parameter tied to a filtered data item, with bin and format flags.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IFilterParameter : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        IDataItem filteredDataItem { get; set; }

        bool bin { get; set; }

        bool format { get; set; }
    }
}
