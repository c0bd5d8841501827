/*
 * Declares a data source made of identifying strings (name, type and label) plus references to its
 * data resource, two map provider models, a business item folder and applied filters.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataSource : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string type { get; set; }

        string label { get; set; }

        IDataResource dataResource { get; set; }

        IBIRDEsriMapProvider esriMapProvider { get; set; }

        IOpenStreetMapProvider openStreetMapProvider { get; set; }

        IBusinessItemFolder businessItemFolder { get; set; }

        IAppliedFilters appliedFilters { get; set; }
    }
}
