/*
 * Lists a tooltip's actions and performs one selected by an integer index.
 */
using GTL_commons_Interfaces;
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface ITooltipLinksController
    {
        void cleanup();
        void performAction(int actionIndex);
        List<IAbstractAction> getActions();
    }
}
