// CALRIRA model IAbstractResultLevel interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Base for result levels such as IConstantLevel, pairing the identifying uniqueLevelName with
    /// a separate display label.
    /// </summary>
    public interface IAbstractResultLevel : IBIRDModel
    {

        string uniqueLevelName
        {
            get;
            set;
        }

        string label
        {
            get;
            set;
        }
    }
}
