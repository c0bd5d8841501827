// CALRIRA model IBaseStylesheetResource interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Refers to a stylesheet only by its file string, with no inline content.
    /// </summary>
    public interface IBaseStylesheetResource : IBIRDModel
    {
        string file
        {
            get;
            set;
        }
    }
}
