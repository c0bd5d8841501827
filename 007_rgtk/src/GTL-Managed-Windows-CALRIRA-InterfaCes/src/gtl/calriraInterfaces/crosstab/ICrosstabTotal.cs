/*
 * Declares a crosstab total with a style class and independent visibility flags for rows and for
 * columns.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ICrosstabTotal : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string styleClass { get; set; }

        bool rowVisible { get; set; }

        bool columnVisible { get; set; }
    }
}
