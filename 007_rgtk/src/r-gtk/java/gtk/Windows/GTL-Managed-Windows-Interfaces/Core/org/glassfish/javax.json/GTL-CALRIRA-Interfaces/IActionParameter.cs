// CALRIRA model IActionParameter interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// One parameter of an action: key names it, values lists what feeds it, and method picks
    /// APPEND or SUBSTITUTE for how those values are applied.
    /// </summary>
    public interface IActionParameter : IBIRDModel
    {
        string key
        {
            get;
            set;
        }

        ActionParameterMethod method
        {
            get;
            set;
        }

        List<IActionParameterValue> values
        {
            get;
            set;
        }
    }
}
