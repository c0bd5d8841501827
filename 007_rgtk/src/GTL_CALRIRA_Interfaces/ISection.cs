/*
 * A report section: name, application name and label, page setup, header, body and footer, plus a
 * list of nested sections, so sections can form a tree.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISection : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        string name { get; set; }
        string applicationName { get; set; }
        string label { get; set; }
        IPageSetup pageSetup { get; set; }
        IHeader header { get; set; }
        IBody body { get; set; }
        IFooter footer { get; set; }
        List<ISection> sections { get; set; }
    }
}
