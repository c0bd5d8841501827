/*
 * Declares a discrete attribute map as a list of entries, each of which carries a category color.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IDiscreteAttrMap : IBIRDModel, GTL_commons_Interfaces.IPropertyOwner, GTL_commons_Interfaces.IEventDispatcher
    {
        List<IDiscreteAttrMapEntry> discreteAttrs { get; set; }
    }
}
