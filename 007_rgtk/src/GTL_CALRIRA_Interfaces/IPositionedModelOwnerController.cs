/*
 * Controller for an IPositionedModelOwner: returns its model, its visual and container controllers
 * as separate lists, a combined ordered list, and narrower lists covering all visuals, view
 * visuals, slided containers and stack containers.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPositionedModelOwnerController : IPositionedModelController
    {
		IPositionedModelOwner getModel();
		List<IVisualController> getVisualControllers();
		List<IContainerController> getContainerControllers();
		/// <summary>
		/// Mixes visual and container controllers in one list under their shared
		/// IPositionedModelController type.
		/// </summary>
		List<IPositionedModelController> getOrderedVisualAndContainerControllers();
		List<IVisualController> getAllVisualControllers();
		List<IVisualController> getAllViewVisualControllers();
		List<IContainerController> getSlidedContainerControllers();
		List<IContainerController> getStackContainerControllers();
    }
}
