/*
 * Declares a media definition resource identified by a file string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMediaDefinitionResource : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string file { get; set; }
    }
}
