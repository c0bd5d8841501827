// CALRIRA model IBody interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Report body model whose content is the list of media containers it holds.
    /// </summary>
    public interface IBody : IBIRDModel
    {
        List<IMediaContainer> mediaContainers
        {
            get;
            set;
        }
    }
}
