/*
 * Declares a multidimensional query as a list of axes, applied filters, navigation steps, four
 * total flags, a detail flag, and sort and rank item sets.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IMultidimensionalQuery : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        bool rowSubtotals { get; set; }

        bool columnSubtotals { get; set; }

        bool rowTotals { get; set; }

        bool columnTotals { get; set; }

        bool detail { get; set; }

        List<IAxis> axes { get; set; }

        IAppliedFilters appliedFilters { get; set; }

        List<IStep> navigationSteps { get; set; }

        ISortItems sortItems { get; set; }

        IColumnSortItems columnSortItems { get; set; }

        IRowSortItems rowSortItems { get; set; }

        /// <summary>
        /// Rank items use one type for columns, rows and the whole query, while sort items use a
        /// distinct type for each, so code that handles both must treat them differently.
        /// </summary>
        IRankItems columnRankItems { get; set; }

        IRankItems rowRankItems { get; set; }

        IRankItems rankItems { get; set; }
    }
}
