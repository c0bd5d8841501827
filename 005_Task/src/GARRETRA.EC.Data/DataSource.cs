/*
 * Parses a "server.libref.member" name and opens an OLE DB connection on a workspace borrowed from
 * the named server, holding that workspace until Close returns it. The server is found through the
 * current session's directory service, so Open needs the thread's session to be set up.
 */
using System;
using System.Data.OleDb;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Data
{
    /// <summary>
    /// A GARRETRA data set named "server.libref.member", read through the IOM OLE DB provider
    /// on a workspace of the named server (Mono has no OLE DB: opening fails there).
    /// </summary>
    public class DataSource
    {
        private Server m_Server;
        private GARRETRAWorkspace m_Workspace;

        public DataSource(string source)
        {
            // Splitting at the last two dots lets the server name contain dots: "a.b.lib.mem"
            // gives server "a.b", libref "lib" and member "mem".
            int last = source.LastIndexOf('.');
            int middle = source.LastIndexOf('.', last - 1);
            if (last < 0 || middle < 0)
                throw new ArgumentException("Expected server.libref.member", "source");
            ServerName = source.Substring(0, middle);
            Libref = source.Substring(middle + 1, last - middle - 1);
            Member = source.Substring(last + 1);
        }

        public string ServerName { get; private set; }
        public string Libref { get; private set; }
        public string Member { get; private set; }

        internal OleDbConnection Open()
        {
            DirectoryService directory = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
            m_Server = directory.Broker.Root.Servers[ServerName] as Server;
            if (m_Server == null)
                throw new ArgumentException("Server not found: " + ServerName);
            m_Workspace = m_Server.GetWorkspace();
            // The provider reaches the data through the borrowed workspace's ID, so the workspace
            // must stay out on loan while the connection is open.
            var conn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + m_Workspace.ID);
            conn.Open();
            return conn;
        }

        internal void Close(OleDbConnection conn)
        {
            if (conn != null)
                conn.Close();
            // The workspace field is cleared after it is returned, so a second Close does not hand
            // it back twice.
            if (m_Workspace != null)
                m_Server.ReturnWorkspace(m_Workspace);
            m_Workspace = null;
        }

        internal string Escape(string value)
        {
            // Doubling single quotes keeps the value inside a quoted SQL literal, and upper-casing
            // matches how the dictionary views store names.
            return value.Replace("'", "''").ToUpperInvariant();
        }
    }
}
