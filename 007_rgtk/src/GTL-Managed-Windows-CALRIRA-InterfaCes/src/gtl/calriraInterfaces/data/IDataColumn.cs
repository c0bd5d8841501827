/*
 * Declares a data column described by its aggregation statistic type and its data type.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataColumn : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        GTL_commons_Interfaces.StatisticType aggregation { get; set; }

        CALRIRADataType dataType { get; set; }
    }
}
