/*
 * Controller for one section: returns its model, header and body controllers, all visual
 * controllers, and a flag for whether section filters are active.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISectionController : IBIRDModelController
    {
		ISection getModel();
		IHeaderController getHeaderController();
		IBodyController getBodyController();
		List<IVisualController> getAllVisualControllers();
		bool areSectionFiltersActive();
		void setSectionFiltersActive(bool active);
    }
}
