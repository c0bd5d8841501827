using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Reflection;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Linq;

using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.RMP;

using GARRETRA.EC.Directory.Model;

namespace GARRETRA.EC.Directory
{
    /// <summary>
    /// Implements a Directory Service which provides for metadata reading and updating as
    /// well as search.
    /// </summary>
    [CompassLogger]
    [Transferable]
    public sealed class DirectoryService : RemoteObject
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Directory Service constructor called by RMPServer on the server side.
        /// </summary>
        public DirectoryService(Action<String, Action<String>> proxyCall)
            : base( proxyCall)
        {}

        /// <summary>
        /// Default Directory Service constructor.
        /// </summary>
        public DirectoryService()
        {}

        /// <summary>
        /// Release any unmanaged objects. Associated Broker must be disposed by the client.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_fDisposed)
            {
                m_fDisposed = true;
                if (disposing)
                {
                    if (s_Logger.IsDebugEnabled)
                        s_Logger.Debug("Disposing.");

                    if (m_Broker != null)
                        m_Broker.Dispose();

                    if (m_Search != null)
                        m_Search.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        //=====================================================================

        #region Public Methods

        /// <summary>
        /// GetConnectionProperties info
        /// </summary>
        /// <returns>ConnectionProperties as xml</returns>
        [Callable]
        public String GetConnectionProperties()
        {
            object[] args = new object[] { };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = GetConnectionProperties;
                Execute(exec, args);
                return null;
            }
            else
                return (String)GetConnectionProperties(args);
        }

        /// <summary>
        /// GetUserLibraryName from SASWORK misc server.
        /// </summary>
        /// <returns>User Library definition.</returns>
        [Callable]
        public String GetUserLibraryName(String serverName)
        {
            object[] args = new object[] { serverName };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = GetUserLibraryName;
                Execute(exec, args);
                return null;
            }
            else
                return (String)GetUserLibraryName(args);
        }

        /// <summary>
        /// GetWorkspaceServers retrieves a list of Workspace servers available associated with the logged in MetadataServer.
        /// </summary>
        [Callable]
        public TransferObjects.WorkspaceServer[] GetWorkspaceServers()
        {
            object[] args = new object[] { };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = GetWorkspaceServers;
                Execute(exec, args);
                return null;
            }
            else
                return (TransferObjects.WorkspaceServer[])GetWorkspaceServers(args);
        }

        /// <summary>
        /// GetLibraries retrieves list of Libraries for the serverName provided.
        /// </summary>
        /// <param name="serverName">Server name</param>
        /// <returns>List of libraries on the server.</returns>
        [Callable]
        public TransferObjects.Library[] GetLibraries(String serverName)
        {
            object[] args = new object[] { serverName };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = GetLibraries;
                Execute(exec, args);
                return null;
            }
            else
                return (TransferObjects.Library[])GetLibraries(args);
        }

        /// <summary>
        /// Get list of datasets based on the specified libraryName on the specified serverName
        /// </summary>
        /// <param name="serverName">Name of server containing the library.</param>
        /// <param name="libraryName">Name of library</param>
        /// <returns>List of Dataset objects</returns>
        [Callable]
        public TransferObjects.Dataset[] GetDatasets(String serverName, string libraryName)
        {
            object[] args = new object[] { serverName, libraryName };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = GetDatasets;
                Execute(exec, args);
                return null;
            }
            else
                return (TransferObjects.Dataset[])GetDatasets(args);
        }

        /// <summary>
        /// Login uses the specified credentials to connect to a Metadata server
        /// and sets up the objects required to browse and search the Metadata.
        /// </summary>
        /// <param name="hostName">Host name of the Metadata server.</param>
        /// <param name="port">Port number on which Metadata server is listening.</param>
        /// <param name="user">User name</param>
        /// <param name="password">Password</param>
        /// <returns>Returns the proper user name after authenticating to metadata server</returns>
        [Asynchronous]
        public String Login(String hostName,
                            String port,
                            String user,
                            String password,
                            String securityPackage = "Negotiate",
                            String servicePrincipalName = "",
                            String securityPackageList = "Kerberos,NTLM")
        {
            object[] args = new object[] { hostName, port, user, password, securityPackage, servicePrincipalName, securityPackageList };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = Login;
                Execute(exec, args);
                return null;
            }
            else
                return (String)Login(args);
        }

        /// <summary>
        /// LoginWith uses a provider to connect to a metadata server and sets up the objects requried
        /// to browse and search the Metadata.
        /// </summary>
        /// <param name="provider">Product defined provider used to define how to connect and authenticate to the metadata server.</param>
        /// <returns>Returns the user name after authenticating to metadata server</returns>
        [Asynchronous]
        public String LoginWith(Metadata.Provider provider)
        {
            object[] args = new object[] { provider };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = LoginWith;
                Execute(exec, args);
                return null;
            }
            else
                return (String)LoginWith(args);
        }

        /// <summary>
        /// Login credentials of user 'trustUser', and impersonate username as intended end user.
        /// </summary>
        /// <param name="user">Impersonated user name</param>
        /// <param name="hostName">Remote host name for target metadata server.</param>
        /// <param name="port">Remote port for target metadata server</param>
        /// <param name="trustUser">Name of user connecting to the metadata server and setting up a tunnel for impersonated user credentials</param>
        /// <param name="trustPassword">Password of user connecting to the metadata server.</param>
        /// <returns>Returns 'user' parameter value as successful impersonation that user.</returns>
        [Asynchronous]
        public String LoginAs(String user, String hostName, String port, String trustUser, String trustPassword)
        {
            object[] args = new object[] { user, hostName, port, trustUser, trustPassword };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = LoginAs;
                Execute(exec, args);
                return null;
            }
            else
                return (String)LoginAs(args);
        }

        /// <summary>
        /// Clear clears information from local cache and refreshes the object specified. If empty reference is
        /// specified then the root node object will be refreshed.
        /// </summary>
        /// <param name="objReference">Object reference string.</param>
        [Asynchronous]
        public void Clear(String objReference)
        {
            if (s_Logger.IsDebugEnabled)
                s_Logger.DebugFormat("Enter: Clear(objReference = {0})", objReference);

            if (m_Broker == null)
                throw new InvalidOperationException("Login required for Directory Service");

            object[] args = new object[] { objReference };

            if (AsyncNeeded)
            {
                Func<object[], object> exec = Clear;
                Execute(exec, args);
                return;
            }
            else
                Clear(args);
        }

        /// <summary>
        /// Search for metadata objects using xml criteria.
        /// </summary>
        /// <param name="xml">Xml requesting search criteria</param>
        /// <param name="refreshCollections">Flag whether to refresh collections used in search.</param>
        [Asynchronous]
        public void Search(String xml, bool refreshCollections)
        {
            if (s_Logger.IsDebugEnabled)
                s_Logger.DebugFormat("Enter: Search(xml = {0}, refreshCollections = {1})", xml, refreshCollections ? "true" : "false");

            if (m_Broker == null)
                throw new InvalidOperationException("Login required for Directory Service");

            if (String.IsNullOrEmpty(xml))
                throw new ArgumentOutOfRangeException("xml", "XML cannot be null or empty.");

            if (m_Search == null)
            {
                m_Search = new Search(m_Broker);
                m_Search.SearchResultsReady += OnSearchResultsReady;
            }

            m_Search.StartSearch(xml, refreshCollections);
        }

        [Asynchronous]
        public CommentManager GetCommentManager()
        {
            if (AsyncNeeded)
            {
                Func<object, object> exec = GetCommentManager;
                Execute(exec, null);
                return null;
            }
            else
                return GetCommentManager(null);
        }

        [Callable]
        public bool IsConnected
        {
            get { return m_fConnected; }
            internal set { m_fConnected = value; }
        }

        [Callable]
        public string UserName
        {
            get { return m_UserName; }
            internal set { m_UserName = value; }
        }

        /// <summary>
        /// Return the current Broker for this DirectoryService
        /// </summary>
        public Broker Broker
        {
            get { return m_Broker; }
        }

        #endregion

        //=====================================================================

        #region Events
        public event EventHandler<Metadata.LoginEventArgs> LoginRequired;
        public event EventHandler<SearchResultsReadyEventArgs> SearchResultsReady;
        public event EventHandler<WorkspaceTimeoutEventArgs> WorkspaceTimeout;
        #endregion

        //=====================================================================

        #region Event Methods
        private void OnLoginRequired(object sender, Metadata.LoginEventArgs lea)
        { 
            if (LoginRequired != null)
            {
                LoginRequired(sender, lea);
            }
            else
            {
                lea.User = null;
            }
        }
        /// <summary>
        /// This event can be used to allow for re-connecting when workspace server no longer available
        /// with an open SIW connection.
        /// </summary>
        private void OnWorkspaceTimeout(object sender, WorkspaceTimeoutEventArgs e)
        {
            if (WorkspaceTimeout != null)
                WorkspaceTimeout(sender, e);
            else
            {
                s_Logger.Debug("No WorkspaceTimeout handler on DirectoryService. So restarting workspace.");
                e.Action = WorkspaceTimeoutEventArgs.eActions.Abandon;
            }
        }
        private void OnSearchResultsReady(object sender, SearchResultsReadyEventArgs e)
        {
            if (SearchResultsReady != null)
                SearchResultsReady(sender, e);
        }

        #endregion

        //=====================================================================

        #region Private Methods

        private String GetConnectionProperties(object[] args)
        {
            XDocument xDoc = new XDocument();
            if (!m_fConnected)
            {
                xDoc.Add(new XElement("MetadataConnection",
                            new XElement("IsConnected", "False")));
            }
            else
            { 
                XElement parent = XElement.Parse(m_Broker.OMSProvider.ServerStatus);
                xDoc.Add(new XElement("MetadataConnection",
                            new XElement("IsConnected", "True"),
                            new XElement("HostName", m_Broker.OMSProvider.HostName),
                            new XElement("Port", m_Broker.OMSProvider.Port),
                            new XElement("UserID", m_Broker.OMSProvider.Userid),
                            new XElement("UserName", m_Broker.OMSProvider.UserName),
                            new XElement("DefaultServer", m_Broker.OMSProvider.DefaultServer),
                            parent.Nodes() 
                        ));
            }
            return xDoc.ToString();
        }

        private String Login(object[] args)
       {
           String host = args[0] as String;
           String port = args[1] as String;
           String user = args[2] as String;
           String password = args[3] as String;

           var provider = new Metadata.OMSProvider(host, port, user, password, null);
           provider.SecurityPackage = (Metadata.Provider.eSecurityPackage)Enum.Parse(typeof(Metadata.Provider.eSecurityPackage), args[4] as String);
           provider.ServicePrincipalName = args[5] as String;
           provider.SecurityPackageList = args[6] as String;

            //-- Dispose the existing broker if already logged in, and the search that holds it.
            if (m_Broker != null)
                m_Broker.Dispose();
            if (m_Search != null)
                m_Search.Dispose();
            m_Search = null;

            m_Broker = new Broker(provider);
            m_Broker.AuthenticationManager.LoginRequired += OnLoginRequired;
            m_Broker.WorkspaceTimeout += OnWorkspaceTimeout;
            m_fConnected = true;
            m_UserName = provider.UserName;

            return provider.UserName;
        }

        private String LoginWith(object[] args)
        {
            var provider = args[0] as Metadata.Provider;

            //-- Dispose the existing broker if already logged in, and the search that holds it.
            if (m_Broker != null)
                m_Broker.Dispose();
            if (m_Search != null)
                m_Search.Dispose();
            m_Search = null;
        
            m_Broker = new Broker(provider);
            if (m_Broker.AuthenticationManager != null)
                m_Broker.AuthenticationManager.LoginRequired += OnLoginRequired;
            m_Broker.WorkspaceTimeout += OnWorkspaceTimeout;
            m_fConnected = true;
            m_UserName = provider.UserName;

            return provider.UserName;
        }

        private String LoginAs(object[] args)
        {
            String user = args[0] as String;
            String host = args[1] as String;
            String port = args[2] as String;
            String trustUser = args[3] as String;
            String trustPassword  = args[4] as String;
            
            var provider = new Metadata.OMSProvider(host, port, trustUser, trustPassword, "Web");
            provider.Impersonate(user);

            //-- Dispose the existing broker if already logged in, and the search that holds it.
            if (m_Broker != null)
                m_Broker.Dispose();
            if (m_Search != null)
                m_Search.Dispose();
            m_Search = null;

            m_Broker = new Broker(provider);
            m_Broker.AuthenticationManager.LoginRequired += OnLoginRequired;
            m_Broker.WorkspaceTimeout += OnWorkspaceTimeout;
            m_UserName = provider.UserName;

            m_fConnected = true;
            return provider.UserName;
        }

        private String GetUserLibraryName(object[] args)
        {
            String serverName = args[0] as String;
            var server = m_Broker.Root.Servers[serverName] as Server;
            if (server == null)
                throw new ArgumentException("Server does not exist.", "serverName");
            GARRETRAWorkspace ws = server.GetWorkspace();
            server.ReturnWorkspace(ws);
            return server.UserLibrary.Name;
        }

        private TransferObjects.WorkspaceServer[] GetWorkspaceServers(object[] args)
        {
            var servers = new List<TransferObjects.WorkspaceServer>();

            foreach (Server server in m_Broker.Root.Servers)
            {
                var wserver = new TransferObjects.WorkspaceServer(server);

                servers.Add(wserver);
            }
            return servers.ToArray();
        }


        private TransferObjects.Library[] GetLibraries(object[] args)
        {
            if (args == null || args.Length != 1)
                throw new ArgumentException("Incorrect arguments specified. Expecting single serverName argument.", "args");
            string serverName = (args[0] as string).Trim();
            if (string.IsNullOrWhiteSpace(serverName))
                throw new ArgumentException("Server name not specified.", "args");
            if (!m_Broker.Root.Servers.Contains(serverName))
                throw new ArgumentException(String.Format("Server '{0}' not found.", serverName), "args");

            Server server = m_Broker.Root.Servers[serverName] as Server;
            var libraries = new List<TransferObjects.Library>();

            foreach (Library lib in server.Libraries)
            {
                var wlib = new TransferObjects.Library(lib);
                
                libraries.Add(wlib);
            }
            return libraries.ToArray();
        }

        private TransferObjects.Dataset[] GetDatasets(object[] args)
        {
            if (args == null || args.Length != 2)
                throw new ArgumentException("Incorrect arguments specified. Expecting serverName and libraryName arguments.", "args");
            string serverName = (args[0] as string).Trim();
            string libraryName = (args[1] as string).Trim();
            if (string.IsNullOrWhiteSpace(serverName))
                throw new ArgumentException("ServerName not specified.", "args");
            if (string.IsNullOrWhiteSpace(libraryName))
                throw new ArgumentException("LibraryName not specified.", "args");
            if (!m_Broker.Root.Servers.Contains(serverName))
                throw new ArgumentException(String.Format("Server '{0}' not found.", serverName), "args");

            Server server = m_Broker.Root.Servers[serverName] as Server;
            if (!server.Libraries.Contains(libraryName))
                throw new ArgumentException(String.Format("Library '{0}' not found on server '{1}'.", libraryName, serverName), "args");

            Library lib = server.Libraries[libraryName] as Library;
            var datasets = new List<TransferObjects.Dataset>();
            foreach (Dataset ds in lib.Datasets)
            { 
                var wds = new TransferObjects.Dataset(ds);
                
                datasets.Add(wds);
            }
            return datasets.ToArray();
        }


        /// <summary>
        /// Clear clears information from local cache and refreshes the object specified.
        /// </summary>
        /// <param name="args">Object reference string</param>
        /// <returns>null</returns>
        private Object Clear(object[] args)
        {
            String objReference = args[0] as string;
            if (String.IsNullOrEmpty(objReference))
                m_Broker.Refresh();
            else
            {
                Model.Base modelObj = m_Broker.GetObject(objReference);
                modelObj.Refresh();
            }
            return null;
        }

        private CommentManager GetCommentManager(object arg)
        {
            return new CommentManager(m_Broker);
        }

        #endregion

        //=====================================================================

        #region Private Attributes
        private bool m_fConnected = false;
        private bool m_fDisposed = false;

        private Broker m_Broker = null;
        private Search m_Search = null;

        private string m_UserName = "<unknown>";

        private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
