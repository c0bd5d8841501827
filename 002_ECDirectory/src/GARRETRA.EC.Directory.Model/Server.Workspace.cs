namespace GARRETRA.EC.Directory.Model
{
    public partial class Server
    {
        /// <summary>The SAS workspace of a connection to this server, connecting when none is open.</summary>
        /// <exception cref="SDSException">The server could not be connected.</exception>
        public GARRETRA.IWorkspace GARRETRAWorkspace()
        {
            GARRETRAWorkspace ws = GetWorkspace();
            try
            {
                return ws.Workspace;
            }
            finally
            {
                ReturnWorkspace(ws);
            }
        }
    }
}
