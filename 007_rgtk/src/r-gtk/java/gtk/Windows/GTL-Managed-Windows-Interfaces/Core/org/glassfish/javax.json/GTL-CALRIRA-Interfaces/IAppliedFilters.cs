// CALRIRA model IAppliedFilters interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Keeps filters apart by stage: detailFilter and aggregationFilter are two independent lists
    /// of business items.
    /// </summary>
    public interface IAppliedFilters : IBIRDModel
    {
        List<IBusinessItem> detailFilter
        {
            get;
            set;
        }

        List<IBusinessItem> aggregationFilter
        {
            get;
            set;
        }
    }
}
