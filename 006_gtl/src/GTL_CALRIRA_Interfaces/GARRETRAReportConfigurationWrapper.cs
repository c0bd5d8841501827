/*
 * Holds the settings a report controller is built from as plain settable properties with no
 * checks. getDescription reports only the report directory, cleanup drops the event subscribers,
 * and an event type's name is just its number as text.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    // The settings a report controller is created with.
    public class GARRETRAReportConfigurationWrapper : ISASReportConfiguration
    {
        public GARRETRAReportConfigurationWrapper()
        {
        }

        public string fullyQualifiedPathToCALRIRAReportDirectory { get; set; }
        public string generateReportResponseXMLFileName { get; set; }
        public string getReportResponseXMLFileName { get; set; }
        public string stateDirectory { get; set; }
        public double comparisonEpsilon { get; set; }
        public bool rejectInvalidReportXML { get; set; }
        public bool useSingleThreadMode { get; set; }
        public bool useReadOnlyMode { get; set; }
        public bool useDefaultGTLDataTips { get; set; }
        public uint sectionHeaderHeight { get; set; }
        /// <summary>
        /// ReportControllerWrapper reads this once, when it is constructed, as its maximum number
        /// of active sections; changing it later does not reach that controller.
        /// </summary>
        public int maximumNumberOfSectionsInMemory { get; set; }
        public INavigationContext navigationContext { get; set; }
        public bool interactive { get; set; }
        public string transportURL { get; set; }

        /// <summary>
        /// The recursion depth is not used; with no directory set the text ends with the prefix and
        /// a space.
        /// </summary>
        public string getDescription(int maxRecursionDepth)
        {
            return "GARRETRAReportConfiguration " + fullyQualifiedPathToCALRIRAReportDirectory;
        }

        public event EventCallbackDelegate All;

        /// <summary>
        /// Setting the event to null removes every subscriber at once; handlers added after cleanup
        /// are kept.
        /// </summary>
        public void cleanup()
        {
            All = null;
        }

        public string getNameStringForEventType(int type)
        {
            return type.ToString();
        }
    }
}
