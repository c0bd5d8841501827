/*
 * A cell visual that names one response variable from a data definition.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISparkValue : ICellVisual
    {
        IDataDefinition dataDefinition { get; set; }
        string responseVariableName { get; set; }
    }
}
