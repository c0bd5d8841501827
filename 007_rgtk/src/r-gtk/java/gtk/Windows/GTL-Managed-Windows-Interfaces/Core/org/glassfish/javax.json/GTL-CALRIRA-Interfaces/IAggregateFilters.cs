// CALRIRA model IAggregateFilters interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Holds the business items used as aggregate filters; the setter lets the whole list be
    /// replaced at once.
    /// </summary>
    public interface IAggregateFilters : IBIRDModel
    {
        List<IBusinessItem> businessItems
        {
            get;
            set;
        }
    }
}
