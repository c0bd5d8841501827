// CALRIRA model IConditionVariable interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Names a variable used by a condition and says whether it is NUMERIC or STRING.
    /// </summary>
    public interface IConditionVariable : IBIRDModel
    {
        string variable
        {
            get;
            set;
        }

        ConditionVariableType type
        {
            get;
            set;
        }
    }
}
