// CALRIRA model ICachedReport interface
using System;
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Cached report snapshot with its date, an interactive flag, a data level, a total size and
    /// the URLs of its pieces.
    /// </summary>
    public interface ICachedReport : IBIRDModel
    {
        string date
        {
            get;
            set;
        }

        bool interactiveData
        {
            get;
            set;
        }

        CachedReportDataLevel dataLevel
        {
            get;
            set;
        }

        /// <summary>
        /// totalSize is an Int32, so the largest size it can hold is 2,147,483,647.
        /// </summary>
        Int32 totalSize
        {
            get;
            set;
        }

        List<ICachedReportURL> urls
        {
            get;
            set;
        }        
    }
}
