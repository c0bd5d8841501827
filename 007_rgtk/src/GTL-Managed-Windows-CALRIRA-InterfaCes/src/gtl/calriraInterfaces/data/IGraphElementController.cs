/*
 * Declares the controller for a graph element, adding typed access to its model and the generation
 * of a display rule.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IGraphElementController : IDataVisualElementController, IVisualElementController, IRendererManagerController, IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        IGraphElement getModel();

        GTL_commons_Interfaces.IRule generateDisplayRule();
    }
}
