// CALRIRA model IAbstractTableColumn interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Column base that adds only a style class name on top of IBIRDModel.
    /// </summary>
    public interface IAbstractTableColumn : IBIRDModel
    {

        string styleClass
        {
            get;
            set;
        }
    }
}
