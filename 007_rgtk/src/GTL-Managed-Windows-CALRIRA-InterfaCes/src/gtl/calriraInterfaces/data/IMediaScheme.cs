/*
 * Declares a named, labelled media scheme that references three stylesheet models: a base
 * stylesheet resource, a stylesheet file and a stylesheet.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IMediaScheme : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string name { get; set; }

        string label { get; set; }

        IBaseStylesheetResource baseStylesheetResource { get; set; }

        IStylesheetFile stylesheetFile { get; set; }

        IStylesheet stylesheet { get; set; }
    }
}
