// CALRIRA model IAbstractValueConstraintType interface
using System;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Constraint on chosen values, extending the shared required and inclusivity flags with rules
    /// about which values and how many may be picked.
    /// </summary>
    public interface IAbstractValueConstraintType : IAbstractConstraintType
    {

        bool missingAllowed
        {
            get;
            set;
        }

        bool allAllowed
        {
            get;
            set;
        }

        bool userValuesAllowed
        {
            get;
            set;
        }

        Int32 minValueCount
        {
            get;
            set;
        }

        Int32 maxValueCount
        {
            get;
            set;
        }

        /// <summary>
        /// selectionOrdered is an Int32 rather than a bool, unlike the three allowed flags above,
        /// while the two counts are also plain Int32 values.
        /// </summary>
        Int32 selectionOrdered
        {
            get;
            set;
        }
    }
}
