/*
 * Declares a crosstab level identified by a unique level name, plus a style class.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ICrosstabLevel : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string uniqueLevelName { get; set; }

        string styleClass { get; set; }
    }
}
