/*
 * Portable selection event carrying a result controller and a visual controller, each read and
 * written through a get and set method pair.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IVisualSelectionEvent : IPortableEvent
    {
        IResultController getResultController();
        void setResultController(IResultController resultController);
        IVisualController getVisualController();
        void setVisualController(IVisualController visualController);
    }
}
