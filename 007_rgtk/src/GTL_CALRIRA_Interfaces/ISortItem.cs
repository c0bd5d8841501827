/*
 * One sort instruction: the data item, direction, what to sort on, a formatted flag and per-level
 * sort settings.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISortItem : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        IDataItem dataItem { get; set; }
        SortDirection sortDirection { get; set; }
        SortOn sortOn { get; set; }
        bool formatted { get; set; }
        List<ISortLevel> sortLevels { get; set; }
    }
}
