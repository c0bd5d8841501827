/*
 * A relational query model: flags for detail rows, excluding duplicates and column totals, then
 * its axes, applied filters, rank items, navigation steps and sort items.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRelationalQuery : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		bool detail { get; set; }
		bool excludeDuplicates { get; set; }
		bool columnTotals { get; set; }
		List<IAxis> axes { get; set; }
		IAppliedFilters appliedFilters { get; set; }
		IRankItems rankItems { get; set; }
		List<IStep> navigationSteps { get; set; }
		ISortItems sortItems { get; set; }
    }
}
