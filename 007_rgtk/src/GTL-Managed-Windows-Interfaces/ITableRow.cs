/*
 * Leaf table row bound to a variable name, with style class, visibility, labels and a cell model.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITableRow : IAbstractTableRow
    {
        string styleClass { get; set; }
        string variableName { get; set; }
        bool isVisible { get; set; }
        List<ITableLabel> labels { get; set; }
        ITableCell cell { get; set; }
    }
}
