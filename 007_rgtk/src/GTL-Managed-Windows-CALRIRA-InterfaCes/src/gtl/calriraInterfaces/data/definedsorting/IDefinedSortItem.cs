/*
 * Declares a defined sort on a result variable, with a formatted flag, a direction, a sort-on
 * choice, a custom sort and a list of defined sort levels.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDefinedSortItem : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IResultVariable variable { get; set; }

        bool formatted { get; set; }

        GTL_commons_Interfaces.SortDirection sortDirection { get; set; }

        SortOn sortOn { get; set; }

        ICustomSort customSort { get; set; }

        List<IDefinedSortLevel> definedSortLevels { get; set; }
    }
}
