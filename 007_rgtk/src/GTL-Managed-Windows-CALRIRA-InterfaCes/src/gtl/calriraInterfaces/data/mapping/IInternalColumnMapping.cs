/*
 * Declares a column mapping between two data items, a source and a target.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IInternalColumnMapping : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataItem source { get; set; }

        IDataItem target { get; set; }
    }
}
