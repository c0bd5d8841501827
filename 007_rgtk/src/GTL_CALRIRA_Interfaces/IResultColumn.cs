/*
 * Describes one result column by its name and an encoding string.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IResultColumn : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        string columnName { get; set; }
        string encoding { get; set; }
    }
}
