/*
 * A model controller that holds a renderer manager through a getter and setter pair.
 */
using GTL_commons_Interfaces;
using GTL_gtl_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRendererManagerController : IBIRDModelController
    {
		IRendererManager getRendererManager();
		void setRendererManager(IRendererManager rendererManager);
    }
}
