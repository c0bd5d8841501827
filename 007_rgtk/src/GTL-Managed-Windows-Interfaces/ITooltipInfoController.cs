/*
 * Supplies tooltip info entries and two readiness checks, one for pick results and one for the
 * tooltip info.
 */
using GTL_commons_Interfaces;
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITooltipInfoController
    {
        void cleanup();
        List<IPickResultEntryInfo> getInfoEntries();
        bool isPickResultsReady();
        bool isTooltipInfoReady();
    }
}
