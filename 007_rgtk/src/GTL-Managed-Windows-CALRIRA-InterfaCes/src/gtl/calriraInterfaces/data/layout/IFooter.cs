/*
 * Declares a footer with a repeat setting, a footer position and a list of media containers; the
 * list property has a singular name, unlike the one in the header.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IFooter : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        SectionRepeat repeat { get; set; }

        FooterPosition footerPosition { get; set; }

        List<IMediaContainer> mediaContainer { get; set; }
    }
}
