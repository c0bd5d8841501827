/*
 * Image scaling modes, from no scaling and fitting through per-axis scaling to tiling.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum ImageScaleType
    {
        NOSCALE, SCALETOFIT, SCALE, SCALEHEIGHT, SCALEWIDTH, TILE
    }
}
