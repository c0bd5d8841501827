/*
 * Declares a numeric result variable with a format, usage, defined aggregation and coordinate
 * space; IMeasure has the same members but calls the format formatName and adds a result column.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface INumericVariable : IResultVariable, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string format { get; set; }

        NumericVariableUsage usage { get; set; }

        GTL_commons_Interfaces.StatisticType definedAggregation { get; set; }

        string coordinateSpace { get; set; }
    }
}
