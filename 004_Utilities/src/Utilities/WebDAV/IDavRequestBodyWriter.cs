/*
 * Writes a body onto an HttpWebRequest before the request is sent.
 */
namespace GARRETRA.EC.Utilities.WebDAV
{
    public interface IDavRequestBodyWriter
    {
        void Write(System.Net.HttpWebRequest request);
    }
}
