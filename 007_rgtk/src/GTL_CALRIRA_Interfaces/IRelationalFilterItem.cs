/*
 * A data item that pairs a filter parameter with an expression.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRelationalFilterItem : IDataItem
    {
		IFilterParameter filterParameter { get; set; }
		IBIRDExpression expression { get; set; }
    }
}
