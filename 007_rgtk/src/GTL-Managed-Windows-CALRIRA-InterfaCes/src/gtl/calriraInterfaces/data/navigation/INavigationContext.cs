/*
 * Declares navigation state as an initial section index, one report navigation event and a list of
 * section navigation events.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface INavigationContext : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        int initialSectionIndex { get; set; }

        IInteractionEvent reportNavigation { get; set; }

        List<IInteractionEvent> sectionNavigation { get; set; }
    }
}
