// CALRIRA model IBIRDModel interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IBIRDModel : IEventDispatcher, IPropertyOwner
    {
        /// <summary>
        /// maxRecursionDepth caps how far the description descends into nested models.
        /// </summary>
        string getDescription( int maxRecursionDepth );
    }
}
