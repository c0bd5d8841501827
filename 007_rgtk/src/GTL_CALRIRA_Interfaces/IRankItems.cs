/*
 * Wraps a list of IRankItem rules as one model.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRankItems : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		List<IRankItem> items { get; set; }
    }
}
