/*
 * A cell visual fed by a data definition, naming category and response variables, with a numeric
 * baseline and a list of data mappings.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISparkBar : ICellVisual
    {
        IDataDefinition dataDefinition { get; set; }
        string categoryVariableName { get; set; }
        string responseVariableName { get; set; }
        double baseline { get; set; }
        List<ICellVisualDataMapping> dataMappings { get; set; }
    }
}
