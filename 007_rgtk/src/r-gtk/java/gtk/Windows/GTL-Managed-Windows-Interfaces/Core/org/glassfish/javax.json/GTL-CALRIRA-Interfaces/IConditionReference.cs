// CALRIRA model IConditionReference interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Use of a condition together with its attribute map name, nonVisual flag, parameters, graph
    /// usage, alertable states and scopes.
    /// </summary>
    public interface IConditionReference : IBIRDModel
    {
        ICondition condition
        {
            get;
            set;
        }

        string attrMap
        {
            get;
            set;
        }

        bool nonVisual
        {
            get;
            set;
        }

        List<IConditionParameter> parameters
        {
            get;
            set;
        }

        IGraphConditionUsage graphUsage
        {
            get;
            set;
        }

        List<IAlertableState> alertableStates
        {
            get;
            set;
        }

        /// <summary>
        /// IConditionsUtils reads a reference like this one alongside its visual element to build
        /// text descriptions of these scopes.
        /// </summary>
        IConditionScopes conditionScopes
        {
            get;
            set;
        }
    }
}
