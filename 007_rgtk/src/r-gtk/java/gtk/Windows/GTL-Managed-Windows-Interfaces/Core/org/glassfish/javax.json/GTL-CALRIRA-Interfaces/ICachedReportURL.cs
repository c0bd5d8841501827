// CALRIRA model ICachedReportURL interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// One cached resource: a name, its CachedReportURLType, a contentKey, and a server file and
    /// inline content, all but the type stored as strings.
    /// </summary>
    public interface ICachedReportURL : IBIRDModel
    {

        string name
        {
            get;
            set;
        }

        CachedReportURLType type
        {
            get;
            set;
        }

        string contentKey
        {
            get;
            set;
        }

        string serverFile
        {
            get;
            set;
        }

        string content
        {
            get;
            set;
        }
    }
}
