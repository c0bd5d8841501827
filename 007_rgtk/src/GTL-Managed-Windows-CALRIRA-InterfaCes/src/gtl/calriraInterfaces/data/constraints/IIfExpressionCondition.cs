/*
 * Declares an if-expression condition made of a list of condition variables and a list of if
 * entries.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IIfExpressionCondition : ICondition, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IConditionVariable> variables { get; set; }

        List<IIfExpressionEntry> ifItems { get; set; }
    }
}
