// CALRIRA model IConstantLevel interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Result level with a fixed start member, a data type, a format name and a drillable flag.
    /// </summary>
    public interface IConstantLevel : IAbstractResultLevel
    {

        string startMember
        {
            get;
            set;
        }

        CALRIRADataType dataType
        {
            get;
            set;
        }

        /// <summary>
        /// formatName is a string, the same kind of value passed as the first argument of
        /// GARRETRAFormatterWrapper.format.
        /// </summary>
        string formatName
        {
            get;
            set;
        }

        bool drillable
        {
            get;
            set;
        }
    }
}
