// CALRIRA model ICellVisual interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Cell visual identified only by name; ICellVisuals groups these in a list.
    /// </summary>
    public interface ICellVisual : IBIRDModel
    {

        string name
        {
            get;
            set;
        }
    }
}
