/*
 * Holds a list of IAttrRange entries as one model.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRangeAttrMap : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		List<IAttrRange> attrRanges { get; set; }
    }
}
