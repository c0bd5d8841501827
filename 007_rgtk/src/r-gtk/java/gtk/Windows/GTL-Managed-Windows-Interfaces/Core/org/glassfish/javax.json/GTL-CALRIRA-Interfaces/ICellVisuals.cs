// CALRIRA model ICellVisuals interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Holds an ordered list of cell visuals together with one NestedElementPosition that applies
    /// to the whole group.
    /// </summary>
    public interface ICellVisuals : IBIRDModel
    {
        NestedElementPosition nestedElementPosition
        {
            get;
            set;
        }

        List<ICellVisual> visuals
        {
            get;
            set;
        }
    }
}
