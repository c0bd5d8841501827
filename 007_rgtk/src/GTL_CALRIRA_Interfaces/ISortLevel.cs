/*
 * Sort direction and sort-on settings for one level, named by its unique level name.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISortLevel : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		SortDirection sortDirection { get; set; }
		string uniqueLevelName { get; set; }
		SortOn sortOn { get; set; }
    }
}
