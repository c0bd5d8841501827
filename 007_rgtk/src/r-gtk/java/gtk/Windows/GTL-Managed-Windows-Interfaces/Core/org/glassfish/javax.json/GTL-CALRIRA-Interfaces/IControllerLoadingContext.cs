// CALRIRA model IControllerLoadingContext interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IControllerLoadingContext
    {                
        void cleanup(); // called to cleanup resources
    }
}
