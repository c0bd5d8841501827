// CALRIRA model ICondition interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Named condition with a GLOBAL or LOCAL scope and a shareable flag; IAttrMapCondition builds
    /// on it.
    /// </summary>
    public interface ICondition : IBIRDModel
    {

        string name
        {
            get;
            set;
        }

        ConditionScope scope
        {
            get;
            set;
        }

        bool shareable
        {
            get;
            set;
        }
    }
}
