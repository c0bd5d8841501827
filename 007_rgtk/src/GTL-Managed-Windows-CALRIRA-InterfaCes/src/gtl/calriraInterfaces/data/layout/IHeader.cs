/*
 * Declares a header with a repeat setting and a list of media containers; unlike the footer, it
 * has no position.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IHeader : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        SectionRepeat repeat { get; set; }

        List<IMediaContainer> mediaContainers { get; set; }
    }
}
