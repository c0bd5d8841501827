/*
 * Leaf table column bound to a variable name and data definition, with visibility, merging of
 * repeated cells, conditions, and its own cell and label models.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITableColumn : IAbstractTableColumn
    {
        string variableName { get; set; }
        IDataDefinition dataDefinition { get; set; }
        bool isVisible { get; set; }
        bool mergeRepeatedCells { get; set; }
        List<IConditionReference> conditions { get; set; }
        ITableCell cell { get; set; }
        ITableLabel label { get; set; }
    }
}
