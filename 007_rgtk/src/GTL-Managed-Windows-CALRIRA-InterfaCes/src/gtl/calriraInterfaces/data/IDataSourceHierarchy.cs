/*
 * Declares a data item that is also a hierarchy, holding its levels as a list of level models.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDataSourceHierarchy : IDataItem, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IDataSourceLevel> levels { get; set; }
    }
}
