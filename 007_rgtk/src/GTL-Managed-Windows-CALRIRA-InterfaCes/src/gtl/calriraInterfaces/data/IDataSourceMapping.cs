/*
 * Declares a named mapping from one data source; the external and internal mapping interfaces
 * extend it.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataSourceMapping : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        IDataSource source { get; set; }
    }
}
