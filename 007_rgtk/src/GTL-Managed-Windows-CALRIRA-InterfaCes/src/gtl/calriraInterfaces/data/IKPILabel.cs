/*
 * Declares a KPI label with a type, a bound variable, a line count, a position and a format
 * string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IKPILabel : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        KPILabelType type { get; set; }

        string variable { get; set; }

        int lines { get; set; }

        KPILabelPosition position { get; set; }

        string format { get; set; }
    }
}
