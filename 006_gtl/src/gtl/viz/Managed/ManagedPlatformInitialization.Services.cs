using GTL_Managed_Windows_Interfaces;

namespace GTL
{
    public partial class ManagedPlatformInitialization
    {
        public virtual void InitializationOnMainThread()
        {
            GTLGraphView.initializeOnMainThread();
        }

        /// <summary>
        /// Hands the client's URL state services on to the native side.
        /// </summary>
        public virtual unsafe void SetClientResourceManagerServices(IClientResourceManagerServices services)
        {
            mDelegation = new ManagedDelegation(services);
            GTLGraphView.setNativeToManagedDelegation(mDelegation.GetNativeToManagedDelegation());
        }
    }
}
