/*
 * Extends the data source mapping with a target data source and a list of internal column
 * mappings.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IInternalDataSourceMapping : IDataSourceMapping, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        IDataSource target { get; set; }

        List<IInternalColumnMapping> internalColumnMapping { get; set; }
    }
}
