/*
 * A result variable for a hierarchy: a depth plus lists of constant levels, result levels and
 * drill levels.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IResultHierarchy : IResultVariable
    {
        int depth { get; set; }
        List<IConstantLevel> constantLevels { get; set; }
        List<IResultLevel> levels { get; set; }
        List<IDrillLevel> drillLevels { get; set; }
    }
}
