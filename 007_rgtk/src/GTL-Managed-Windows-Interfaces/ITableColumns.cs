/*
 * Column group nesting further IAbstractTableColumn entries, so groups and leaf columns can form a
 * tree, with stacking, hidden headers, disabled sorting and labels.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITableColumns : IAbstractTableColumn
    {
        bool isStacked { get; set; }
        bool headersHidden { get; set; }
        bool sortDisabled { get; set; }
        List<IAbstractTableColumn> columns { get; set; }
        List<ITableLabel> labels { get; set; }
    }
}
