// CALRIRA model ICrosstabAxis interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// One crosstab axis, ROW or COLUMN, listing the hierarchies and measures placed along it;
    /// ICrosstabElement keeps these in its axes list.
    /// </summary>
    public interface ICrosstabAxis : IBIRDModel
    {
        CrosstabAxisType type
        {
            get;
            set;
        }

        List<ICrosstabHierarchy> hierarchies
        {
            get;
            set;
        }

        List<ICrosstabMeasure> measures
        {
            get;
            set;
        }
    }
}
