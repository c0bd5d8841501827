/*
 * Declares an interaction event that reports its source controller, the action taken, a resolved
 * URL, a data resource name and descriptions of the filter expressions.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IInteractionEvent : GTL_commons_Interfaces.IPortableEvent
    {
        IVisualElementController getSourceController();

        IAbstractAction getAction();

        string getResolvedURL();

        string getDataResourceName();

        List<string> getFilterExpressionDescriptions();
    }
}
