// CALRIRA model IBusinessItem interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Business item that wraps exactly one IDataItem, reached through dataItem.
    /// </summary>
    public interface IBusinessItem : IBIRDModel
    {
        IDataItem dataItem
        {
            get;
            set;
        }
    }
}
