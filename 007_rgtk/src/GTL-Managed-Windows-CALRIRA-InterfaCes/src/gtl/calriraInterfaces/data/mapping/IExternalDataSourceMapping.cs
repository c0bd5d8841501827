/*
 * Extends the data source mapping with a target resource name and a list of external column
 * mappings.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IExternalDataSourceMapping : IDataSourceMapping, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string targetResource { get; set; }

        List<IExternalColumnMapping> externalColumnMapping { get; set; }
    }
}
