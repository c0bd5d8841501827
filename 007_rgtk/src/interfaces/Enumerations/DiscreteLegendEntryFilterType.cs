/*
 * Eleven legend entry filters; ALL is the default, the others name fill, line or marker
 * properties.
 */
namespace GTL_gtl_Interfaces
{
    public enum DiscreteLegendEntryFilterType
    {
        ALL,
        FILL,
        FILL_COLOR,
        LINE,
        LINE_COLOR,
        LINE_PATTERN,
        LINE_THICKNESS,
        MARKER,
        MARKER_COLOR,
        MARKER_SYMBOL,
        MARKER_SIZE
    }
}
