/*
 * A named report part with file and content strings.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IReportPart : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        string name { get; set; }
        string file { get; set; }
        string content { get; set; }
    }
}
