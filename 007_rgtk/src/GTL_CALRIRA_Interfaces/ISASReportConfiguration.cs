/*
 * Report settings returned by IReportController: the report directory, two response XML file
 * names, a state directory, a double comparison epsilon, flags for rejecting invalid XML,
 * single-thread, read-only, default data tips and interactive use, a section header height, a cap
 * on sections in memory, a navigation context and a transport URL.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISASReportConfiguration : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string fullyQualifiedPathToCALRIRAReportDirectory { get; set; }
		string generateReportResponseXMLFileName { get; set; }
		string getReportResponseXMLFileName { get; set; }
		string stateDirectory { get; set; }
		double comparisonEpsilon { get; set; }
		bool rejectInvalidReportXML { get; set; }
		bool useSingleThreadMode { get; set; }
		bool useReadOnlyMode { get; set; }
		bool useDefaultGTLDataTips { get; set; }
		uint sectionHeaderHeight { get; set; }
		int maximumNumberOfSectionsInMemory { get; set; }
		INavigationContext navigationContext { get; set; }
		bool interactive { get; set; }
		string transportURL { get; set; }
    }
}
