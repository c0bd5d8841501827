/*
 * Declares a result column that holds a list of data columns, each of which carries its own
 * aggregation and data type.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface INumericAggregations : IResultColumn, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IDataColumn> dataColumns { get; set; }
    }
}
