/*
 * Declares the header controller, which exposes its header model, its media container controller,
 * all its visual controllers and the style chain for the prompt bar.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IHeaderController : IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        IHeader getModel();

        IMediaContainerController getMediaContainerController();

        List<IVisualController> getAllVisualControllers();

        GTL_commons_Interfaces.IStyleChain getPromptBarStyleChain();
    }
}
