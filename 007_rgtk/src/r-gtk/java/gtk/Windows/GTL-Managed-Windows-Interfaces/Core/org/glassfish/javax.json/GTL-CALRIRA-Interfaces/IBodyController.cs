// CALRIRA model IBodyController interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Body controller returning its IBody model, the media container controller, and a list of all
    /// visual controllers.
    /// </summary>
    public interface IBodyController : IBIRDModelController, IEventDispatcher
    {
        IBody getModel();
        IMediaContainerController getMediaContainerController();
        List<IVisualController> getAllVisualControllers();
    }
}
