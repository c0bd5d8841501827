/*
 * Declares the page setup model: size and orientation from enums, height and width as strings, six
 * IDimension values for the margins and the header and footer offsets, a page-fit enum, a starting
 * number and a flag for printing background colors and images.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPageSetup : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		PageSetupSize size { get; set; }
		string height { get; set; }
		string width { get; set; }
		PageSetupOrientation orientation { get; set; }
		IDimension marginLeft { get; set; }
		IDimension marginRight { get; set; }
		IDimension marginTop { get; set; }
		IDimension marginBottom { get; set; }
		IDimension offsetHeader { get; set; }
		IDimension offsetFooter { get; set; }
		PageSetupPageFit pageFit { get; set; }
		int startingNumber { get; set; }
		bool printBackgroundColorsAndImages { get; set; }
    }
}
