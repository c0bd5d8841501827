/*
 * A report property held as name, label and content strings.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IReportProperty : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        string name { get; set; }
        string label { get; set; }
        string content { get; set; }
    }
}
