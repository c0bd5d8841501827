namespace GARRETRA.EC.Directory.WebServices
{
    /// <summary>
    /// Client of the WIP DAV SOAP service: the generated <see cref="DAVService.DAVService"/> proxy.
    /// </summary>
    public class DAVServiceProxy : DAVService.DAVService
    {
    }
}
