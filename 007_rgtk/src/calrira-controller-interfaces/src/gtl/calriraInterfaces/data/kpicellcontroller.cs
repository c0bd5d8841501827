/*
 * Declares a KPI cell controller that links back to its parent KPI element controller, stores an
 * unsigned row index and supplies a label.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IKPICellController : IRendererManagerController, IBIRDModelController, GTL_commons_Interfaces.IEventDispatcher
    {
        IKPIElementController getParentController();

        void setParentController(IKPIElementController parentController);

        uint getRowIndex();

        void setRowIndex(uint rowIndex);

        string getLabel();
    }
}
