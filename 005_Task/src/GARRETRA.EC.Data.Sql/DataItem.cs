using System;
using System.Globalization;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Data.Sql
{
    /// <summary>
    /// A data source of a query request:
    /// &lt;Source Id="a" Type="table|view" Server="..." Library="..." Libref="..." Name="..." LibraryType="UserLibrary|UserContent|..."/&gt;.
    /// A source in the user's library (LibraryType UserContent or ODAnalysisData, or no Libref) uses the
    /// user library of its server, which a connected workspace of that server gives.
    /// </summary>
    public class DataItem
    {
        private string m_UserLibref;
        private string m_UserPath;

        public DataItem(XElement source)
        {
            Id = (string)source.Attribute("Id");
            Type = ((string)source.Attribute("Type") ?? "table").ToLowerInvariant();
            Server = (string)source.Attribute("Server");
            Library = (string)source.Attribute("Library");
            Member = (string)source.Attribute("Name");
            string libref = (string)source.Attribute("Libref");
            string libtype = (string)source.Attribute("LibraryType");
            InUserLibrary = string.IsNullOrEmpty(libref) || libtype == eLibraryTypes.UserContent.ToString() || libtype == eLibraryTypes.ODAnalysisData.ToString();
            Libref = InUserLibrary ? null : libref;
        }

        public string Id { get; private set; }
        public string Type { get; private set; }
        public string Server { get; private set; }
        public string Library { get; private set; }
        public string Member { get; private set; }
        public bool InUserLibrary { get; private set; }

        public string Libref
        {
            get { return InUserLibrary ? UserLibref : m_Libref; }
            private set { m_Libref = value; }
        }
        private string m_Libref;

        /// <summary>The libref of the user library of the source's server.</summary>
        public string UserLibref
        {
            get
            {
                LoadUserLibrary();
                return m_UserLibref;
            }
        }

        /// <summary>libname statement assigning the user library of the source's server.</summary>
        public string GetUserLibnameCode()
        {
            LoadUserLibrary();
            return string.Format(CultureInfo.InvariantCulture, "libname {0} BASE '{1}';", m_UserLibref, m_UserPath);
        }

        private void LoadUserLibrary()
        {
            if (m_UserLibref != null)
                return;
            DirectoryService directory = Util.CurrentSession.GetService("DirectoryService") as DirectoryService;
            Server server = directory.Broker.Root.Servers[Server] as Server;
            if (server == null)
                throw new ArgumentException("Server not found: " + Server);
            GARRETRAWorkspace ws = server.GetWorkspace();
            try
            {
                Library user = server.UserLibrary;
                m_UserLibref = user.Libref;
                m_UserPath = user.Path;
            }
            finally
            {
                server.ReturnWorkspace(ws);
            }
        }
    }
}
