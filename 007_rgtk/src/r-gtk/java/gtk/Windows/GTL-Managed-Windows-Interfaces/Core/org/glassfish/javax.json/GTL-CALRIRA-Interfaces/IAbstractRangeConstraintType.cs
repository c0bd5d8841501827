// CALRIRA model IAbstractRangeConstraintType interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IAbstractRangeConstraintType : IAbstractConstraintType
    {

        /// <summary>
        /// Bounds are kept as strings, so callers must parse them; whether each bound counts is
        /// decided by the inherited minInclusive and maxInclusive flags.
        /// </summary>
        string min
        {
            get;
            set;
        }

        string max
        {
            get;
            set;
        }
    }
}
