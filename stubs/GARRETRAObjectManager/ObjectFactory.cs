// Stand-in for the GARRETRAObjectManager type library: the object factory, server and login definitions and
// the object keeper. The factory opens the connection to the metadata server stand-in (SASOMI) that a ServerDef
// names, and creates a workspace stand-in (GARRETRA.Workspace) for a workspace server that the metadata
// repository defines (a LogicalServer of the workspace class, found by its name or by the host and port of its
// server's TCPIPConnection). It refuses every other class and server.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace GARRETRAObjectManager
{
    public enum Protocols { ProtocolCom, ProtocolBridge }

    public enum EncryptionLevels { EncryptionLevelNone, EncryptionLevelCredentials, EncryptionLevelEverything }

    public interface ServerDef
    {
        string ClassIdentifier { get; set; }
        string Name { get; set; }
        string LogicalName { get; set; }
        string ServiceName { get; set; }
        string MachineDNSName { get; set; }
        int Port { get; set; }
        Protocols Protocol { get; set; }
        string BridgeSecurityPackage { get; set; }
        string BridgeServicePrincipalName { get; set; }
        string BridgeSecurityPackageList { get; set; }
        EncryptionLevels BridgeEncryptionLevel { get; set; }
        string BridgeEncryptionAlgorithm { get; set; }
    }

    public class ServerDefClass : ServerDef
    {
        public string ClassIdentifier { get; set; }
        public string Name { get; set; }
        public string LogicalName { get; set; }
        public string ServiceName { get; set; }
        public string MachineDNSName { get; set; }
        public int Port { get; set; }
        public Protocols Protocol { get; set; }
        public string BridgeSecurityPackage { get; set; }
        public string BridgeServicePrincipalName { get; set; }
        public string BridgeSecurityPackageList { get; set; }
        public EncryptionLevels BridgeEncryptionLevel { get; set; }
        public string BridgeEncryptionAlgorithm { get; set; }
    }

    public interface LoginDef
    {
        string Name { get; set; }
        string DomainName { get; set; }
        string LoginName { get; set; }
        string Password { get; set; }
    }

    public class LoginDefClass : LoginDef
    {
        public string Name { get; set; }
        public string DomainName { get; set; }
        public string LoginName { get; set; }
        public string Password { get; set; }
    }

    public interface IApplicationNameContext
    {
        string ApplicationName { get; set; }
    }

    /// <summary>The object factory; `new ObjectFactoryMulti2()` makes an ObjectFactoryMulti2Class, as COM interop does.</summary>
    [ComImport, Guid("5B3D3E6A-0C51-4E0F-8F1B-2E7A4C9D6B10"), CoClass(typeof(ObjectFactoryMulti2Class))]
    public interface ObjectFactoryMulti2
    {
        bool UseXMLInErrorInfo { get; set; }
        object CreateObjectByServer(string name, bool synchronous, ServerDef serverDef, string login, string password);
        object CreateObjectByLogicalNameAndLogins(string name, bool synchronous, object iOMI, string logicalName, LoginDef omrLogin, LoginDef login, string options);
    }

    public class ObjectFactoryMulti2Class : ObjectFactoryMulti2, IApplicationNameContext
    {
        /// <summary>Class identifier of the workspace server; a ServerDef without a class means it.</summary>
        public const string WorkspaceClassIdentifier = "440196D4-90F0-11D0-9F41-00A024BB830C";

        private const int c_ClassNotRegistered = unchecked((int)0x80040154);
        private const int c_ServerUnavailable = unchecked((int)0x800706BA);
        // GetMetadataObjects flags: use the templates, return the objects' metadata.
        private const int c_Flags = 4 | 256;
        private const string c_Templates = "<Templates><LogicalServer Name='' ClassIdentifier=''><UsingComponents/></LogicalServer>"
            + "<ServerComponent Name=''><SourceConnections/></ServerComponent><TCPIPConnection HostName='' Port=''/></Templates>";

        public bool UseXMLInErrorInfo { get; set; }
        public string ApplicationName { get; set; }

        public object CreateObjectByServer(string name, bool synchronous, ServerDef serverDef, string login, string password)
        {
            string classId = String.IsNullOrEmpty(serverDef.ClassIdentifier) ? WorkspaceClassIdentifier : serverDef.ClassIdentifier;
            if (Is(classId, SASOMI.MetadataServer.ClassIdentifier))
            {
                return SASOMI.MetadataServer.Connect(serverDef.MachineDNSName, serverDef.Port, login, password);
            }
            if (!Is(classId, WorkspaceClassIdentifier))
            {
                throw new COMException("Class not registered: " + classId, c_ClassNotRegistered);
            }
            string port = serverDef.Port.ToString(CultureInfo.InvariantCulture);
            bool defined = WorkspaceServers(null).Any(s => s.Descendants().Any(c => Is(c.Name.LocalName, "TCPIPConnection")
                && Is((string)c.Attribute("HostName"), serverDef.MachineDNSName) && (string)c.Attribute("Port") == port));
            if (!defined)
            {
                throw new COMException(String.Format(CultureInfo.InvariantCulture, "The workspace server is unavailable at {0}:{1}",
                    serverDef.MachineDNSName, port), c_ServerUnavailable);
            }
            // In this stub the workspace is made in process: login and password are ignored, and
            // nothing is contacted beyond the metadata lookup above. The library's factory instead
            // connects to the workspace server at that host and port and authenticates the login
            // there.
            return new GARRETRA.Workspace();
        }

        public object CreateObjectByLogicalNameAndLogins(string name, bool synchronous, object iOMI, string logicalName, LoginDef omrLogin, LoginDef login, string options)
        {
            if (!WorkspaceServers(iOMI as SASOMI.IOMI).Any(s => Is((string)s.Attribute("Name"), logicalName)))
            {
                throw new COMException("No workspace server is defined with the logical name " + logicalName, c_ServerUnavailable);
            }
            // As above, omrLogin, login and options are ignored here, and a local Workspace is
            // returned once the repository defines a workspace-class logical server with that
            // name. The library's factory instead connects to one of that logical server's servers
            // with the given login.
            return new GARRETRA.Workspace();
        }

        /// <summary>The workspace-class logical servers of the repository, with their servers and connections.</summary>
        private static IEnumerable<XElement> WorkspaceServers(SASOMI.IOMI omi)
        {
            if (omi == null)
            {
                string path = Environment.GetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting);
                if (String.IsNullOrEmpty(path))
                {
                    throw new COMException("No metadata repository configured (" + SASOMI.MetadataServer.RepositorySetting + ")", c_ServerUnavailable);
                }
                omi = new SASOMI.Connection(SASOMI.Repository.Open(path), Environment.UserName, null);
            }
            string objects;
            omi.GetMetadataObjects(String.Empty, "LogicalServer", out objects, "SAS", c_Flags, c_Templates);
            return XElement.Parse(objects).Elements().Where(s => Is((string)s.Attribute("ClassIdentifier"), WorkspaceClassIdentifier)).ToList();
        }

        private static bool Is(string a, string b)
        {
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>Keeps the objects the client made so that other components can find them.</summary>
    public class ObjectKeeper
    {
        private readonly List<object> m_Objects = new List<object>();

        public void AddObject(int flags, string name, object obj)
        {
            lock (m_Objects)
                m_Objects.Add(obj);
        }

        public void RemoveObject(object obj)
        {
            lock (m_Objects)
            {
                if (!m_Objects.Remove(obj))
                    throw new COMException("The object is not kept.", unchecked((int)0x80070057));
            }
        }
    }
}
