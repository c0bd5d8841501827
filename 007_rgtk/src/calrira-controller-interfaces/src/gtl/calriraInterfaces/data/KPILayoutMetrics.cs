/*
 * Declares computed KPI grid metrics: visible rows and columns, cell width and height, and a
 * cleanup call.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IKPIGridLayoutMetrics
    {
        void cleanup();

        int numberOfVisibleRows { get; set; }

        int numberOfVisibleColumns { get; set; }

        float cellHeight { get; set; }

        float cellWidth { get; set; }
    }
}
