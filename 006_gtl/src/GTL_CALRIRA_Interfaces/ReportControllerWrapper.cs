// Stand-in for the native report engine's controller (C++/CLI ReportControllerWrapper): it keeps the
// configuration, section state and links it is given; it parses no report, so it has no model,
// sections, styles or results.
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Keeps only what it is given: configuration, section index, active-section limit, filter flag
    /// and section links. Because getNumberOfSections gives zero and getIndexOfSectionWithName
    /// gives -1 while the current index is whatever was last set, the index and the section count
    /// need not agree.
    /// </summary>
    public class ReportControllerWrapper : IReportController
    {
        private readonly ISASReportConfiguration _configuration;
        /// <summary>
        /// Links are kept in the order added; the same link can be added twice, and
        /// removeSectionLinkInfo removes only its first occurrence.
        /// </summary>
        private readonly List<IInteractionEvent> _sectionLinks = new List<IInteractionEvent>();
        private int _currentSectionIndex;
        private int _maximumNumberOfActiveSections;
        private bool _reportFiltersActive;

        public ReportControllerWrapper(ISASReportConfiguration configuration)
        {
            _configuration = configuration;
            // A null configuration gives a limit of 0; otherwise the configured value is copied
            // once here.
            _maximumNumberOfActiveSections = configuration == null ? 0 : configuration.maximumNumberOfSectionsInMemory;
        }

        public event EventCallbackDelegate All;

        public void cleanup()
        {
            // Clears subscribers and section links but keeps the configuration, section index,
            // limit and filter flag.
            All = null;
            _sectionLinks.Clear();
        }

        public string getNameStringForEventType(int type) { return type.ToString(); }
        public IBIRDModel getCALRIRAModel() { return null; }
        public IReportController getReportController() { return this; }
        /// <summary>
        /// The index is stored unchecked, negatives included, though there are never any sections
        /// to index.
        /// </summary>
        public int getCurrentSectionIndex() { return _currentSectionIndex; }
        public void setCurrentSectionIndex(int currentSectionIndex) { _currentSectionIndex = currentSectionIndex; }
        public int getMaximumNumberOfActiveSections() { return _maximumNumberOfActiveSections; }
        public void setMaximumNumberOfActiveSections(int maximumNumberOfActiveSections) { _maximumNumberOfActiveSections = maximumNumberOfActiveSections; }
        public ISASReport getModel() { return null; }
        public void saveState() { }
        /// <summary>
        /// Each call returns a new empty list, so callers that change it affect nothing here.
        /// </summary>
        public List<IWarning> getWarnings() { return new List<IWarning>(); }
        public List<ISectionController> getAllSectionControllers() { return new List<ISectionController>(); }
        public ISASReportConfiguration getGARRETRAReportConfiguration() { return _configuration; }
        public INamedStyleMap getNamedStyleMap() { return null; }
        public IStyleChain getReportStyleChain() { return null; }
        public IResult getResultForDataDefinitionName(string name) { return null; }
        public IVisualElementController getVisualElementControllerForVisualElementName(string name) { return null; }
        public int getIndexOfSectionWithName(string name) { return -1; }
        public ISectionController getCurrentSectionController() { return null; }
        public int getNumberOfSections() { return 0; }
        public bool areReportFiltersActive() { return _reportFiltersActive; }
        public void setReportFiltersActive(bool active) { _reportFiltersActive = active; }
        public void addSectionLinkInfo(IInteractionEvent sectionLink) { _sectionLinks.Add(sectionLink); }
        public void removeSectionLinkInfo(IInteractionEvent sectionLink) { _sectionLinks.Remove(sectionLink); }
        public IInteractionEvent getReportLinkInfo() { return null; }
        /// <summary>
        /// The current section's link is the last one added, not tied to the current section index;
        /// after adding A then B it is B, and after removing B it is A again.
        /// </summary>
        public IInteractionEvent getLinkInfoForCurrentSection() { return _sectionLinks.Count == 0 ? null : _sectionLinks[_sectionLinks.Count - 1]; }
    }
}
