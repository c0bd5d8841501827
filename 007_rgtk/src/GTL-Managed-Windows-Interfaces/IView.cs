/*
 * View model composed of a list of sections and a page setup.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IView : IBIRDModel
    {
        List<ISection> sections { get; set; }
        IPageSetup pageSetup { get; set; }
    }
}
