/*
 * Top-level controller for a report: tracks the current section index and a cap on active
 * sections, and finds results, visual element controllers and section indices by name. It also
 * gives the report model, warnings, configuration, named styles, the report style chain, a
 * report-filters flag, and link info for the report and the current section.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IReportController : IBIRDModelController
    {
		int getCurrentSectionIndex();
		void setCurrentSectionIndex(int currentSectionIndex);
		int getMaximumNumberOfActiveSections();
		void setMaximumNumberOfActiveSections(int maximumNumberOfActiveSections);
		ISASReport getModel();
		void saveState();
		List<IWarning> getWarnings();
		List<ISectionController> getAllSectionControllers();
		ISASReportConfiguration getGARRETRAReportConfiguration();
		INamedStyleMap getNamedStyleMap();
		IStyleChain getReportStyleChain();
		IResult getResultForDataDefinitionName(string name);
		IVisualElementController getVisualElementControllerForVisualElementName(string name);
		int getIndexOfSectionWithName(string name);
		ISectionController getCurrentSectionController();
		int getNumberOfSections();
		bool areReportFiltersActive();
		void setReportFiltersActive(bool active);
		void addSectionLinkInfo(IInteractionEvent sectionLink);
		void removeSectionLinkInfo(IInteractionEvent sectionLink);
		IInteractionEvent getReportLinkInfo();
		IInteractionEvent getLinkInfoForCurrentSection();
    }
}
