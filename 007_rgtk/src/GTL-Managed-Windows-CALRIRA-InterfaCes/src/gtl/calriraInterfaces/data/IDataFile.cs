/*
 * Declares a data model that adds a single file string to the IBIRDData contract.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataFile : IBIRDData, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string file { get; set; }
    }
}
