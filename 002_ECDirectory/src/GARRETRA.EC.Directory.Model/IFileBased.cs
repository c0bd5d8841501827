namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// Marks the objects of a server's file system (folders and files).
    /// </summary>
    public interface IFileBased
    {
    }
}
