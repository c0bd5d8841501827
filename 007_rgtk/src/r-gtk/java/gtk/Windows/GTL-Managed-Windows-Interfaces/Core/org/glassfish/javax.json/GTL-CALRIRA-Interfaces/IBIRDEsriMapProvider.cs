// CALRIRA model IBIRDEsriMapProvider interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Map provider settings reduced to two strings, a url and a service.
    /// </summary>
    public interface IBIRDEsriMapProvider : IBIRDModel
    {

        string url
        {
            get;
            set;
        }

        string service
        {
            get;
            set;
        }
    }
}
