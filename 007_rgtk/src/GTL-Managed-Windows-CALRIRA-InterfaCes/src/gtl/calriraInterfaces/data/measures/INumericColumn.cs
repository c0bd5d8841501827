/*
 * Declares a result column that adds a data type.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface INumericColumn : IResultColumn, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        CALRIRADataType dataType { get; set; }
    }
}
