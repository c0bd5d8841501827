/*
 * Declares the controller for visual elements backed by data: it gives access to all result
 * controllers and to the primary one, reports drill-up state and labels, answers drill queries for
 * each hierarchy, drills up by index and refreshes warning status.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDataVisualElementController : IVisualElementController, IRendererManagerController, IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IResultController> getResultControllers();

        IResultController getPrimaryResultController();

        bool currentDrillUpState();

        List<string> currentDrillUpHierarchyLabels();

        List<string> getHierarchyNames();

        /// <summary>
        /// Drilled level names and tooltip drill controllers are looked up by a hierarchy name,
        /// such as one returned by getHierarchyNames.
        /// </summary>
        List<string> getDrilledLevelNames(string hierarchyName);

        ITooltipDrillController getTooltipDrillController(string hierarchyName);

        void drillUp(int index);

        void updateWarningStatus();
    }
}
