/*
 * Declares a HUD controller that lists its filter strings and reports whether it is filtered.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IHudController : GTL_commons_Interfaces.IEventDispatcher
    {
        List<string> getFilterArray();

        bool isFiltered();
    }
}
