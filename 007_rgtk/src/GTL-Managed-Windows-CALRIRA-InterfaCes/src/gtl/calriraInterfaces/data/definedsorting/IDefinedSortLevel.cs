/*
 * Declares sorting for one level, named by its unique level name, with its own direction and
 * sort-on setting.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDefinedSortLevel : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        GTL_commons_Interfaces.SortDirection sortDirection { get; set; }

        string uniqueLevelName { get; set; }

        SortOn sortOn { get; set; }
    }
}
