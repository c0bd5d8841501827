/*
 * Declares an image visual element with a data definition, a scale type, alternate text, a
 * variable name and a file string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IImageElement : IVisualElement, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        string alternateText { get; set; }

        IDataDefinition dataDefinition { get; set; }

        ImageScaleType scaleType { get; set; }

        string variable { get; set; }

        string file { get; set; }
    }
}
