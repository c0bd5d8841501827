/*
 * Declares OpenStreetMap provider settings: a type string, an SSL flag, a resolution count, a
 * maximum resolution and a list of tile servers.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IOpenStreetMapProvider : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string osmType { get; set; }

        bool useSSL { get; set; }

        int numResolutions { get; set; }

        double maxResolution { get; set; }

        List<ITileServer> tileServers { get; set; }
    }
}
