// CALRIRA model IBusinessItemFolder interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Labelled folder that nests: it holds data items and child folders of its own type, so
    /// folders form a tree of any depth.
    /// </summary>
    public interface IBusinessItemFolder : IBIRDModel
    {
        string label
        {
            get;
            set;
        }

        List<IDataItem> dataItems
        {
            get;
            set;
        }

        List<IBusinessItemFolder> businessItemFolders
        {
            get;
            set;
        }
    }
}
