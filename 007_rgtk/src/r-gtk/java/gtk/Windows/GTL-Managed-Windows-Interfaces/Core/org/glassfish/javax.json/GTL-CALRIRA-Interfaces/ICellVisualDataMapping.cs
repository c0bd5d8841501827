// CALRIRA model ICellVisualDataMapping interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Links sourceVariableName, read from sourceDataDefinition, to targetVariableName in
    /// targetDataDefinition; all four values together describe one mapping.
    /// </summary>
    public interface ICellVisualDataMapping : IBIRDModel
    {
        IDataDefinition sourceDataDefinition
        {
            get;
            set;
        }

        IDataDefinition targetDataDefinition
        {
            get;
            set;
        }

        string targetVariableName
        {
            get;
            set;
        }

        string sourceVariableName
        {
            get;
            set;
        }
    }
}
