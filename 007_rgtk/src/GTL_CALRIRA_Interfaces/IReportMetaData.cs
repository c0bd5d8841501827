/*
 * Report metadata: author, creation and modification times, names, GUID and storage location, all
 * as strings, plus a list of cached reports.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IReportMetaData : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        string author { get; set; }
        string created { get; set; }
        string lastModified { get; set; }
        string shortName { get; set; }
        /// <summary>
        /// regenerateDocument is a string here, not a bool.
        /// </summary>
        string regenerateDocument { get; set; }
        string displayName { get; set; }
        string GUID { get; set; }
        string storageLocation { get; set; }
        List<ICachedReport> cachedReports { get; set; }
    }
}
