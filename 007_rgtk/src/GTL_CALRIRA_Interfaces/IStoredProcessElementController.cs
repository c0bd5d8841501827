/*
 * Controller for a stored process element that can show a tooltip.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IStoredProcessElementController : IVisualElementController
    {
		IStoredProcessElement getModel();
		void showTooltip();
    }
}
