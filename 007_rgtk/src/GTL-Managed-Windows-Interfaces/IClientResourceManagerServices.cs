/*
 * Stores and retrieves a state string keyed by a URL string.
 */
namespace GTL_Managed_Windows_Interfaces
{
    public interface IClientResourceManagerServices
    {
        string GetStateForUrl(string url);
        void SaveStateForUrl(string url, string state);
    }
}
