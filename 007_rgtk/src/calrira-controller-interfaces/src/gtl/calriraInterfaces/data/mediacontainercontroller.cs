/*
 * Declares the media container controller, which gives typed access to its media container model.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMediaContainerController : IPositionedModelOwnerController, IPositionedModelController, IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        IMediaContainer getModel();
    }
}
