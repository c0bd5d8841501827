/*
 * Declares a defined sort item for measures that adds a list of defined sort members.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDefinedMeasureSortItem : IDefinedSortItem, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IDefinedSortMember> definedSortMembers { get; set; }
    }
}
