/*
 * A layout element that adds only an orientation.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISlideLayout : ILayoutElement
    {
		LayoutElementOrientation orientation { get; set; }
    }
}
