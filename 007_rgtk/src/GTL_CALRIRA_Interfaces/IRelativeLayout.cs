/*
 * A grid layout element whose width, height, row and column counts, column width, row height and
 * gutters are all strings, so any parsing into numbers or units falls to the code that reads them.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRelativeLayout : ILayoutElement
    {
        string width { get; set; }
        string height { get; set; }
        string rows { get; set; }
        string columns { get; set; }
        string columnWidth { get; set; }
        string rowHeight { get; set; }
        string columnGutter { get; set; }
        string rowGutter { get; set; }
    }
}
