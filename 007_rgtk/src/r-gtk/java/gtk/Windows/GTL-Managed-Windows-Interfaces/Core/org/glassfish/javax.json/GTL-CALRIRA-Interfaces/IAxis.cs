// CALRIRA model IAxis interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// An axis pairs an AxisDimension type with the list of business items placed on it, kept in
    /// list order.
    /// </summary>
    public interface IAxis : IBIRDModel
    {
        AxisDimension type
        {
            get;
            set;
        }

        List<IBusinessItem> businessItems
        {
            get;
            set;
        }
    }
}
