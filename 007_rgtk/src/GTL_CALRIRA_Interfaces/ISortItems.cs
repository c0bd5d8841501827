/*
 * Groups plain sort items with measure sort items; measureSortItem is a list despite its singular
 * name.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISortItems : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        List<ISortItem> sortItems { get; set; }
        List<IMeasureSortItem> measureSortItem { get; set; }
    }
}
