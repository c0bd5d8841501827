/*
 * Row group nesting further IAbstractTableRow entries; its labels property holds one ITableLabel,
 * not a list.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITableRows : IAbstractTableRow
    {
        string styleClass { get; set; }
        List<IAbstractTableRow> rows { get; set; }
        ITableLabel labels { get; set; }
    }
}
