/*
 * A cell visual with an image file, alternate text, a scale type and an action.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISparkImage : ICellVisual
    {
		string file { get; set; }
		string alternateText { get; set; }
		ImageScaleType scaleType { get; set; }
		IAbstractAction action { get; set; }
    }
}
