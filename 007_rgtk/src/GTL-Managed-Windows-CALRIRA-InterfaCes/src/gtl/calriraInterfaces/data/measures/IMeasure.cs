/*
 * Declares a measure as a result variable with a format name, a defined aggregation, a numeric
 * usage, a coordinate space and a result column.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMeasure : IResultVariable, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string formatName { get; set; }

        GTL_commons_Interfaces.StatisticType definedAggregation { get; set; }

        NumericVariableUsage usage { get; set; }

        string coordinateSpace { get; set; }

        IResultColumn resultColumn { get; set; }
    }
}
