// CALRIRA model IConditionScopeLevel interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Picks one level by its uniqueLevelName, the same kind of key IAbstractResultLevel uses.
    /// </summary>
    public interface IConditionScopeLevel : IBIRDModel
    {
        string uniqueLevelName
        {
            get;
            set;
        }
    }
}
