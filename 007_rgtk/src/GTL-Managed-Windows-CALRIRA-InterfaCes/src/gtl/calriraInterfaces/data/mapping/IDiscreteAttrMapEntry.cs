/*
 * Declares one discrete attribute map entry that holds a category color string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IDiscreteAttrMapEntry : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string categoryColor { get; set; }
    }
}
