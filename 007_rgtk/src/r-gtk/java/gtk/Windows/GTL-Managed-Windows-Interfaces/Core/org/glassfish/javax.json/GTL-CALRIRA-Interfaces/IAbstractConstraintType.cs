// CALRIRA model IAbstractConstraintType interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Shared flags for constraint models; the range and value constraint interfaces extend it and
    /// inherit required along with the two inclusivity flags.
    /// </summary>
    public interface IAbstractConstraintType : IBIRDModel
    {

        bool required
        {
            get;
            set;
        }

        bool minInclusive
        {
            get;
            set;
        }

        bool maxInclusive
        {
            get;
            set;
        }
    }
}
