/*
 * Declares a data definition that ties a type and a data source to its business items and to three
 * query properties: relational, multidimensional and pluggable.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDataDefinition : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        DataDefinitionType type { get; set; }

        IDataSource dataSource { get; set; }

        List<IDataItem> businessItems { get; set; }

        IRelationalQuery relationalQuery { get; set; }

        IMultidimensionalQuery multidimensionalQuery { get; set; }

        IPluggableQuery pluggableQuery { get; set; }

        /// <summary>
        /// Get-only, unlike every other member here, so the parent can be read but not reassigned
        /// through this interface.
        /// </summary>
        IDataDefinition parentDefinition { get; }
    }
}
