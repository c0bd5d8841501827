/*
 * Declares a data resource identified by a resource name and a label.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IInMemoryResource : IDataResource, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string resourceName { get; set; }

        string label { get; set; }
    }
}
