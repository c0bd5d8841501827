/*
 * A cell visual naming response and target variables from a data definition, with a gauge type, a
 * condition and an action.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISparkKPI : ICellVisual
    {
        IDataDefinition dataDefinition { get; set; }
        string responseVariableName { get; set; }
        string targetVariableName { get; set; }
        SparkKPIType gaugeType { get; set; }
        ICondition condition { get; set; }
        IAbstractAction action { get; set; }
    }
}
