// CALRIRA model IBIRDModelContext interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IBIRDModelContext
    {
        void cleanup(); // called to cleanup resources
    }
}
