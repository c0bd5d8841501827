/*
 * Visual element controller whose model is a visual container element.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IVisualContainerElementController : IVisualElementController
    {
        IVisualContainerElement getModel();
    }
}
