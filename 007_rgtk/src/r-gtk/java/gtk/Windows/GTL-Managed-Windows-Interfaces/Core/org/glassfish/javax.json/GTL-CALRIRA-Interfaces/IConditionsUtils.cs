// CALRIRA model IConditionsUtils interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Helpers that turn condition data into readable text for a report, with cleanup to release
    /// what they hold.
    /// </summary>
    public interface IConditionsUtils
    {
        void cleanup();
        /// <summary>
        /// Two overloads: this one takes names as strings, the next takes the visual element,
        /// reference and if entry as model objects.
        /// </summary>
        string getExpressionDescription( ISASReport report, string visualElementName, string alertableStateName, string clauseName );
        string getExpressionDescription( ISASReport report, IVisualElement visualElement, IConditionReference conditionReference, IIfExpressionEntry ifEntry );
        List<string> getConditionScopeDescriptions( ISASReport report, IVisualElement visualElement, IConditionReference conditionReference );
    }
}
