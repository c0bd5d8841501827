/*
 * Declares detail filters as a list of business items.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDetailFilters : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IBusinessItem> businessItems { get; set; }
    }
}
