/*
 * Declares the base data item that the hierarchy, geo, grouped, lookup and multidimensional item
 * interfaces extend; it carries naming, cross-reference, usage, format, aggregation, hidden and
 * sort settings.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataItem : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string label { get; set; }

        string xref { get; set; }

        string usage { get; set; }

        string format { get; set; }

        GTL_commons_Interfaces.StatisticType aggregation { get; set; }

        bool hidden { get; set; }

        SortOn sortOn { get; set; }
    }
}
