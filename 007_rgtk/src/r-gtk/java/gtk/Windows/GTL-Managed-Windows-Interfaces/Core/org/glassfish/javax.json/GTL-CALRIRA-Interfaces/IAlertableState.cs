// CALRIRA model IAlertableState interface
using System;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Alert state tied to a condition clause by clauseName, with a name and label and separate
    /// schedules for evaluation and for holding.
    /// </summary>
    public interface IAlertableState : IBIRDModel
    {

        string name
        {
            get;
            set;
        }

        string label
        {
            get;
            set;
        }

        string clauseName
        {
            get;
            set;
        }

        /// <summary>
        /// evaluationStrategy, evaluationInterval and intervalUnit together describe the evaluation
        /// schedule: a SYSTEMCONTROLLED or FIXEDINTERVAL strategy, a count, and its unit.
        /// </summary>
        AlertEvaluationStrategy evaluationStrategy
        {
            get;
            set;
        }

        Int32 evaluationInterval
        {
            get;
            set;
        }

        AlertEvaluationIntervalUnit intervalUnit
        {
            get;
            set;
        }

        /// <summary>
        /// The hold schedule reuses the same strategy and unit enums as the evaluation schedule but
        /// keeps its own count.
        /// </summary>
        AlertEvaluationStrategy holdIntervalStrategy
        {
            get;
            set;
        }

        Int32 holdInterval
        {
            get;
            set;
        }

        AlertEvaluationIntervalUnit holdIntervalUnit
        {
            get;
            set;
        }
    }
}
