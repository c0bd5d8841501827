// CALRIRA model ICrosstabCell interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Crosstab cell with text content, a style class and an action; the action is typed as
    /// IAbstractAction, so a composite action fits as well.
    /// </summary>
    public interface ICrosstabCell : IBIRDModel
    {
        IAbstractAction action
        {
            get;
            set;
        }

        string styleClass
        {
            get;
            set;
        }

        string content
        {
            get;
            set;
        }
    }
}
