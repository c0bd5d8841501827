/*
 * Declares a sort on a data item that has a direction and a list of sort members.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IMeasureSortItem : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataItem dataItem { get; set; }

        GTL_commons_Interfaces.SortDirection sortDirection { get; set; }

        List<ISortMember> sortMembers { get; set; }
    }
}
