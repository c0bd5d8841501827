// CALRIRA model IConditionParameter interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Binds a parameter name to a variable taken from a given data definition.
    /// </summary>
    public interface IConditionParameter : IBIRDModel
    {
        string variable
        {
            get;
            set;
        }

        IDataDefinition dataDefinition
        {
            get;
            set;
        }

        string parameter
        {
            get;
            set;
        }
    }
}
