// CALRIRA model IConditionScopeItem interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Leaf scope item: one data item and the list of its levels that the scope covers.
    /// </summary>
    public interface IConditionScopeItem : IAbstractConditionScopeItem
    {
        IDataItem dataItem
        {
            get;
            set;
        }

        List<IConditionScopeLevel> levels
        {
            get;
            set;
        }
    }
}
