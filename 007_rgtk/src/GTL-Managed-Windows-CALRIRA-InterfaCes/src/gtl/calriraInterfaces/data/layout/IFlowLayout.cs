/*
 * Declares a flow layout with a direction plus width, height, minimum row height, minimum column
 * width and row and column gutters, each size a string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IFlowLayout : ILayoutElement, IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        FlowLayoutDirection direction { get; set; }

        string width { get; set; }

        string height { get; set; }

        string minRowHeight { get; set; }

        string minColumnWidth { get; set; }

        string rowGutter { get; set; }

        string columnGutter { get; set; }
    }
}
