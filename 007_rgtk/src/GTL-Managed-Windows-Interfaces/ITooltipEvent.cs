/*
 * Portable event bundling a tooltip's info controller, links controller and list of drill
 * controllers, plus a WPF Point used as a location override.
 */
using GTL_commons_Interfaces;
using System.Collections.Generic;
using System.Windows;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITooltipEvent : IPortableEvent
    {
        ITooltipInfoController getTooltipInfoController();
        ITooltipLinksController getTooltipLinksController();
        List<ITooltipDrillController> getTooltipDrillControllers();
        Point getLocationOverride();
    }
}
