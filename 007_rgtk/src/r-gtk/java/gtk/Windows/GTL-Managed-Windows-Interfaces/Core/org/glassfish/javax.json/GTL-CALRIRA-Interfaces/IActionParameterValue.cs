// CALRIRA model IActionParameterValue interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// One value for an action parameter, naming a variable and a level and choosing whether it is
    /// sent RAW, BINNED or FORMATTED.
    /// </summary>
    public interface IActionParameterValue : IBIRDModel
    {
        string variable
        {
            get;
            set;
        }

        string level
        {
            get;
            set;
        }

        ActionParameterValueSendAs sendAs
        {
            get;
            set;
        }
    }
}
