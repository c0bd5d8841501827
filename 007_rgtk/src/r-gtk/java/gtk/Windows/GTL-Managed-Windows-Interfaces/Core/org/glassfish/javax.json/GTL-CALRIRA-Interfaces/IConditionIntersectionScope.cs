// CALRIRA model IConditionIntersectionScope interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Scope item that itself contains scope items, so intersections can nest to any depth.
    /// </summary>
    public interface IConditionIntersectionScope : IAbstractConditionScopeItem
    {
        List<IAbstractConditionScopeItem> scopeItems
        {
            get;
            set;
        }
    }
}
