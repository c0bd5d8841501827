/*
 * Declares a column mapping from a source data item to an external target given by cross-reference
 * and format strings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IExternalColumnMapping : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataItem source { get; set; }

        string targetXref { get; set; }

        string targetFormat { get; set; }
    }
}
