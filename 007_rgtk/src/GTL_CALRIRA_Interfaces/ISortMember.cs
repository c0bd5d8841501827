/*
 * Pairs a data item with a content string.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISortMember : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		IDataItem dataItem { get; set; }
		string content { get; set; }
    }
}
