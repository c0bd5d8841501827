/*
 * Platform setup contract: main-thread initialization, shutdown, and registration of the client
 * resource manager services.
 */
namespace GTL_Managed_Windows_Interfaces
{
    public interface IManagedPlatformInitialization
    {
        void InitializationOnMainThread();
        void Shutdown();
        void SetClientResourceManagerServices(IClientResourceManagerServices services);
    }
}
