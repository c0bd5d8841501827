using GTL;
using GTL_Managed_Windows_Interfaces;

namespace GTL
{
    public partial class ManagedPlatformInitialization : IManagedPlatformInitialization
    {        
        private ManagedDelegation mDelegation;

        public ManagedPlatformInitialization()
        {
        }

        #region IManagedPlatformInitialization Members

        /// <summary>
        /// This cleans everything up.  Once the program exits, do not try to access a
        /// chart otherwise it will probably throw an exception!
        /// </summary>
        public virtual void Shutdown() 
        {
            if (!GTLGraphView.resourceOwnershipIsLocked())
            {
                GTLGraphView.setResourceOwnershipLock();
            }
        }

        #endregion
    }

    public class PlatformInitialization
    {
        public static void setDPI(float dpi)
        {
            GTLGraphView.setDPI(dpi);
        }

        public static void setUseThreadedFetch(bool useThreadedFetch)
        {
            GTLGraphView.setUseThreadedFetch(useThreadedFetch);
        }
    }
}
