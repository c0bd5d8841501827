/*
 * Declares a named media target with a definition string and the media scheme it uses.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMediaTarget : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string definition { get; set; }

        IMediaScheme scheme { get; set; }
    }
}
