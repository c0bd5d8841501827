/*
 * Table label model with style class, visibility, a top, bottom or left position, stacking, row
 * and column spans, and string content.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITableLabel : IBIRDModel
    {
        string styleClass { get; set; }
        bool isVisible { get; set; }
        TableLabelPosition position { get; set; }
        bool isStacked { get; set; }
        int columnSpan { get; set; }
        int rowSpan { get; set; }
        string content { get; set; }
    }
}
