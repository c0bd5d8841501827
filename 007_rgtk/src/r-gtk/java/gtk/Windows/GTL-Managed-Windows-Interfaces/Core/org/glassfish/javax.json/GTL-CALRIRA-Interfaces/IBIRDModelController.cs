// CALRIRA model IBIRDModelController interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Controller contract that dispatches events and exposes both its model and the report
    /// controller.
    /// </summary>
    public interface IBIRDModelController : IEventDispatcher
    {
        IBIRDModel getCALRIRAModel();

        IReportController getReportController();
    }
}
