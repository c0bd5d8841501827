/*
 * A layout element with vertical and horizontal positions and a button type.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IStackLayout : ILayoutElement
    {
		VerticalPosition verticalPosition { get; set; }
		HorizontalPosition horizonalPosition { get; set; }
		ButtonType buttonType { get; set; }
    }
}
