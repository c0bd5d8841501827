// Stand-in for the GARRETRAObjectManager type library: creates the connection to the metadata server
// stand-in (SASOMI) that a ServerDef names. Only the metadata server class is served here.
using System;
using System.Runtime.InteropServices;

namespace GARRETRAObjectManager
{
    public enum Protocols { ProtocolBridge }

    public interface ServerDef
    {
        string ClassIdentifier { get; set; }
        string MachineDNSName { get; set; }
        int Port { get; set; }
        Protocols Protocol { get; set; }
        string BridgeSecurityPackage { get; set; }
        string BridgeServicePrincipalName { get; set; }
        string BridgeSecurityPackageList { get; set; }
    }

    public class ServerDefClass : ServerDef
    {
        public string ClassIdentifier { get; set; }
        public string MachineDNSName { get; set; }
        public int Port { get; set; }
        public Protocols Protocol { get; set; }
        public string BridgeSecurityPackage { get; set; }
        public string BridgeServicePrincipalName { get; set; }
        public string BridgeSecurityPackageList { get; set; }
    }

    public interface IApplicationNameContext
    {
        string ApplicationName { get; set; }
    }

    public interface ObjectFactoryMulti2
    {
        bool UseXMLInErrorInfo { get; set; }
        object CreateObjectByServer(string name, bool synchronous, ServerDef serverDef, string login, string password);
    }

    public class ObjectFactoryMulti2Class : ObjectFactoryMulti2, IApplicationNameContext
    {
        public bool UseXMLInErrorInfo { get; set; }
        public string ApplicationName { get; set; }

        public object CreateObjectByServer(string name, bool synchronous, ServerDef serverDef, string login, string password)
        {
            if (!String.Equals(serverDef.ClassIdentifier, SASOMI.MetadataServer.ClassIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                throw new COMException("Class not registered: " + serverDef.ClassIdentifier, unchecked((int)0x80040154));
            }
            return SASOMI.MetadataServer.Connect(serverDef.MachineDNSName, serverDef.Port, login, password);
        }
    }
}
