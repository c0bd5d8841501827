namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// A user session: its object cache, temporary folder and named services.
    /// </summary>
    public interface ISession
    {
        object GetCachedObject(string key);
        void AddCachedObject(string key, object value);
        string TempFolderPath { get; }
        object GetService(string name);
    }
}
