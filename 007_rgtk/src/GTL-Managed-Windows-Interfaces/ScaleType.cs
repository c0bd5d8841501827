/*
 * Scaling modes with the same six members, in the same order, as ImageScaleType.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum ScaleType
    {
        NOSCALE, SCALETOFIT, SCALE, SCALEHEIGHT, SCALEWIDTH, TILE
    }
}
