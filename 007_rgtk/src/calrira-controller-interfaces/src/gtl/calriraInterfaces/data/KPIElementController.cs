/*
 * Declares the KPI element controller: typed model access, controllers for each cell, KPI counts
 * and their maximum, the category variable, layout choices and metrics for a given size,
 * triggering of interactions, and tooltips.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IKPIElementController : IDataVisualElementController, IVisualElementController, IRendererManagerController, IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        IKPIElement getModel();

        List<IKPICellController> getCellControllers();

        /// <summary>
        /// Both counts are unsigned, so neither can be negative.
        /// </summary>
        uint getMaximumNumberOfKPIs();

        uint getNumberOfKPIs();

        string getCategoryVariableName();

        bool requiresHorizontalLayout(float width, float height);

        IKPIGridLayoutMetrics computeKPIGridLayoutMetrics(float width, float height, float textSize, float dpiScale);

        void triggerInteractions();

        void showTooltip(int x, int y);
    }
}
