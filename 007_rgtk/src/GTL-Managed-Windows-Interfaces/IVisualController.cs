/*
 * Controller for a positioned visual, returning its model, its visual element's controller and an
 * IHudController.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IVisualController : IPositionedModelController
    {
        IVisual getModel();
        IVisualElementController getVisualElementController();
        IHudController getHudController();
    }
}
