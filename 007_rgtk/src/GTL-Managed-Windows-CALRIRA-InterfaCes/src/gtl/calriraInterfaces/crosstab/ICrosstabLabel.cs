/*
 * Declares a crosstab label as a visibility flag, a position and its text content.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ICrosstabLabel : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        bool isVisible { get; set; }

        CrosstabLabelPosition position { get; set; }

        string content { get; set; }
    }
}
