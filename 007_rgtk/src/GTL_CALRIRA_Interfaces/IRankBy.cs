/*
 * Names the measure to rank by as a single string.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRankBy : IBIRDModel, IPropertyOwner, IEventDispatcher
    {
		string measure { get; set; }
    }
}
