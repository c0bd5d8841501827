// CALRIRA model IConditionScopes interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Top-level holder of scope items, which may be leaf items or nested intersections.
    /// </summary>
    public interface IConditionScopes : IBIRDModel
    {
        List<IAbstractConditionScopeItem> scopeItems
        {
            get;
            set;
        }
    }
}
