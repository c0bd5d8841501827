/*
 * Declares the controller for an image element, with typed access to its model and a tooltip that
 * shows a label at x, y.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IImageElementController : IVisualElementController, IRendererManagerController, IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        IImageElement getModel();

        void showTooltip(string label, int x, int y);
    }
}
