/*
 * Connects to a metadata server through COM object-factory interfaces and exposes it as a
 * provider. Connect tries each configured host in turn, prompts for credentials on certain
 * authentication failures, and then updates the host list from the server's own cluster
 * definition. Once connected, GetObjects, GetObject, PutObject and DeleteObject dispatch on a
 * public class name to helper routines, and the two readers are serialized by a shared lock.
 * Authorization checks go through a security interface cast from the same connection. A
 * connection-state field controls reconnecting after a lost link, disposal, and whether connection
 * events fire. Disconnect releases the COM connection and drops cached folder and WIP data.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;
using System.Web;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.IO;

using GARRETRA.EC.Directory.Metadata.Utilities;
using GARRETRA.EC.Directory.WebServices;

using log4net;

namespace GARRETRA.EC.Directory.Metadata
{
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        /// <summary>
        /// Class identifier placed on the server definition when connecting, and used again in the
        /// cluster search, so both places refer to the same kind of server.
        /// </summary>
        private const string c_OMRV92CLSID = "0217E202-B560-11DB-AD91-001083FF6836";
        private const string c_WorkspaceServerCLSID = "440196D4-90F0-11D0-9F41-00A024BB830C";
        private const string c_GridServerCLSID = "D7E796B4-654C-4ab3-B690-657EE79309FB";
        private const string c_OLAPServerCLSID = "f3f46472-1e31-11d5-87c2-00c04f38f9f6";
        private const string c_SPServerCLSID = "15931E31-667F-11D5-8804-00C04F35AC8C";
        /// <summary>
        /// Header line written by both LogMetadataError overloads before the object's details.
        /// </summary>
        private const string c_BadMetadata = "Unexpected metadata found while processing object:";
	    private const int c_TrustedOMSFlag = 0x10000000;
	    /// <summary>
	    /// Passed as the flags argument of GetMetadataObjects in GetServices.
	    /// </summary>
	    private const int c_OMSFlags = 8580; // MET_OMI_REFS | MET_RUN_TIME_ONLY | MET_PARAM_VALUES | MET_MINIMAL_XML_REFS 

        /// <summary>
        /// Holds the connection captured by Impersonate; the next MakeConnection fully releases it,
        /// but only after a new connection object exists.
        /// </summary>
        private SASOMI.IOMI m_iTrustOMI;
        /// <summary>
        /// Active COM connection; Connect also publishes it as m_Connection and casts it to the two
        /// security interfaces below.
        /// </summary>
        private SASOMI.IOMI m_iOMI;
        private SASOMI.ISecurity_1_1 m_iSecurity;
        private SASOMI.ISecurityAdmin m_iSecurityAdmin;
        /// <summary>
        /// Set to this provider by Connect and cleared by Restore.
        /// </summary>
        private IOMSObject m_iOMSObject;
        private OMSObject m_OMSPerson;
        /// <summary>
        /// Repository ID passed to GetMetadataObjects in GetServices, so it must be set before that
        /// runs.
        /// </summary>
        private string m_FoundationID;
        /// <summary>
        /// Id attribute of the first software component returned by the GetServices query.
        /// </summary>
        private string m_BIPServiceID;
        private string m_TaskFolderID;
        /// <summary>
        /// Set only when GetServices finds the web services URI; HasWIP reads it.
        /// </summary>
        private string m_WIPURI;
        /// <summary>
        /// Keyed by the fixed prefix "A0000001." plus the part of an object ID before its first
        /// dot; GetRepositoryForObject looks up here.
        /// </summary>
        private StringDictionary m_RepositoriesById = new StringDictionary();
        private bool m_fTrace;
        private bool m_fCreateUserFolder;
        private OMSTrace m_Trace;
        /// <summary>
        /// Lock object that serializes GetObjects and GetObject on the single connection.
        /// </summary>
        private object m_Sync = new Object();
        private Dictionary<string, ActionInfo> m_ActionInfo = new Dictionary<string, ActionInfo>();
        /// <summary>
        /// Folder lookups ignore case under the current culture; Disconnect empties this cache.
        /// </summary>
        private Dictionary<string, OMSObject> m_FolderCache = new Dictionary<string, OMSObject>(StringComparer.CurrentCultureIgnoreCase);
        /// <summary>
        /// Starts at None. Connect sets Connected, Restore sets Restore, Disposing sets Disposing
        /// and Disconnect resets it to None.
        /// </summary>
        private eConnectionState m_State = eConnectionState.None;
        private GARRETRAServiceRegistry m_ServiceRegistryUnsecured = null;
        private GARRETRAServiceRegistry m_ServiceRegistrySecured = null;
        /// <summary>
        /// Per-class dictionaries of string lists; Clear empties each inner dictionary but keeps
        /// the outer keys, and does nothing while this is null.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> m_Cache = null;
        private bool m_IncludeHiddenObjects;
        /// <summary>
        /// Dropped on Disconnect.
        /// </summary>
        private StringDictionary m_WIPConfigurationProperties;

        /// <summary>
        /// Builds a provider that negotiates its security package from the listed choices; the
        /// authentication type depends on whether a user ID was given.
        /// </summary>
        internal OMSProvider(string hostname, string port, string userid, string password, string parm)
            : base(hostname, port, userid, password, parm, eSecurityPackage.Negotiate, "", "Kerberos,NTLM")
        {
            // The password appears in the format text only as a label; its value is never written
            // to the log.
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat(
                    CultureInfo.InvariantCulture,
                    "Constructor(hostname = {0}, port = {1}, userid = {2}, password, parm = {3}",
                    hostname,
                    port,
                    userid,
                    parm);
            }

            // If there is userid information, override the default (ServerDef) authentication type.
            m_AuthType = string.IsNullOrEmpty(userid) ? eAuthType.IWA : eAuthType.UserPassword;
            // Kept for MakeConnection, which clears it again when integrated authentication is in
            // effect.
            m_Password = password;
        }

        /// <summary>
        /// Leaves this class's fields at their initializers, so the state is None.
        /// </summary>
        internal OMSProvider()
        {
            // Do nothing.
        }

        /// <summary>
        /// Lets the base class load its settings from an XML node; nothing else is read here.
        /// </summary>
        internal OMSProvider(XmlNode node)
            : base(node)
        {
            // Do nothing.
        }

        /// <summary>
        /// Asks the connected security interface whether the current user holds a named permission
        /// on one object. The object is written as "OMSOBJ:class/id", so class Tree and id F1 give
        /// "OMSOBJ:Tree/F1". It needs Connect to have run first, since m_iSecurity is only assigned
        /// there.
        /// </summary>
        public bool CheckAuthorization(string authorization, string objectClass, string objectID)
        {
            try
            {
                string objectIdentifier = String.Format(CultureInfo.InvariantCulture, "OMSOBJ:{0}/{1}", objectClass, objectID);
                string role;
                bool authorized;
                // The empty first argument is passed as-is and the returned role is ignored; only
                // the out flag decides the result.
                m_iSecurity.IsAuthorized("", objectIdentifier, authorization, out role, out authorized);
                return authorized;
            }
            catch (COMException ce)
            {
                // A COM failure is logged and reported as not authorized instead of propagating;
                // any other exception still reaches the caller.
                s_Logger.Error("ISecurity.IsAuthorized call failed");
                s_Logger.Error("Message from exception follows:");
                s_Logger.Error("  " + ce.Message);

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// These three wrappers fix the permission name: Read or WriteMetadata on the given object,
        /// or WriteMemberMetadata on a Tree.
        /// </summary>
        public bool CheckReadAccess(string objectClass, string objectID)
        {
            return CheckAuthorization("Read", objectClass, objectID);
        }

        public bool CheckWriteAccess(string objectClass, string objectID)
        {
            return CheckAuthorization("WriteMetadata", objectClass, objectID);
        }

        /// <summary>
        /// Checks permission to change a folder's members rather than the folder itself, so the
        /// class is always Tree.
        /// </summary>
        public bool CheckWriteContentsAccess(string objectID)
        {
            return CheckAuthorization("WriteMemberMetadata", "Tree", objectID);
        }

        /// <summary>
        /// Order matters: MakeConnection sets m_iOMI, which is then published and cast before
        /// Initialize runs against it.
        /// </summary>
        public override void Connect()
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.Debug("Enter: Connect()");
            }
            MakeConnection();
            m_Connection = m_iOMI;
            // The as casts leave these fields null when the connection object does not implement
            // an interface.
            m_iSecurity = m_iOMI as SASOMI.ISecurity_1_1;   // IOMSecurity
            m_iSecurityAdmin = m_iOMI as SASOMI.ISecurityAdmin; // IOMSecurityAdmin
            m_iOMSObject = this;
            // During Restore the provider was already initialized, so Initialize and the connected
            // event are skipped and only the COM link is rebuilt.
            if (m_State != eConnectionState.Restore)
            {
                Initialize();

                // Provider might get into Dispose state during initialization.
                // Don't raise the event if provider is getting disposed.
                if (m_State != eConnectionState.Disposing)
                {
                    FireProviderConnected();
                }            
            }
            // Set last, overwriting Restore, or a Disposing state reached during Initialize.
            m_State = eConnectionState.Connected;
        }

        /// <summary>
        /// Resets the state first so that NeedRestore no longer treats a failure as a lost
        /// connection.
        /// </summary>
        public override void Disconnect()
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.Debug("Enter: Disconnect()");
            }

            m_State = eConnectionState.None;

            if (m_iOMI != null)
            {
                // FinalReleaseComObject drops every runtime reference to the COM object at once;
                // the guard skips objects that are not COM objects.
                if (Marshal.IsComObject(m_iOMI)) Marshal.FinalReleaseComObject(m_iOMI);
                m_iOMI = null;
            }

            m_Connection = null;
            // Only the folder cache and WIP properties are dropped here; m_Cache is emptied by
            // Clear instead.
            m_FolderCache.Clear();
            m_WIPConfigurationProperties = null;

            s_Logger.Info(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "Provider disconnected \"{0}\"",
                    DisplayName));
        }

        /// <summary>
        /// Empties every class dictionary inside m_Cache but keeps the dictionaries themselves; a
        /// null cache means nothing has been cached yet.
        /// </summary>
        internal override void Clear()
        {
            if (m_Cache == null)
            {
                return;
            }

            foreach (Dictionary<string, List<string>> classCache in m_Cache.Values)
            {
                classCache.Clear();
            }
        }

        /// <summary>
        /// Marks the provider as being torn down, so that Connect does not raise the connected
        /// event if this happens while Initialize is running.
        /// </summary>
        internal void Disposing()
        {
            s_Logger.Warn("Disposing - Avoid firing connection events");
            m_State = eConnectionState.Disposing;
        }

        /// <summary>
        /// Swaps the stored credentials for ones that represent another user, issued by a fresh
        /// connection. MakeConnection runs first, outside the try block, so its own exceptions pass
        /// through unchanged.
        /// </summary>
        internal void Impersonate(string userid)
        {
            //Validation
            if (string.IsNullOrEmpty(userid))
            {
                throw new ArgumentNullException("userid");
            }

            //Make connection
            MakeConnection();
            try
            {
                //Switch user and maintain role/group memberships
                string newUserID;
                string newEncodedPassword;
                GARRETRACombridge.ICombridgeConnection comConnection = m_iOMI as GARRETRACombridge.ICombridgeConnection;
                // GetNewID returns a user ID and an encoded password; storing them makes later
                // connections use the new identity.
                comConnection.GetNewID(userid, out newUserID, out newEncodedPassword);

                //Record up created info
                m_Userid = newUserID;
                m_Password = newEncodedPassword;

                // Remembers this connection object so that the next MakeConnection releases it
                // after creating its replacement.
                m_iTrustOMI = this.m_iOMI;
            }
            catch (Exception e)
            {
                // Failures after the connection is made are wrapped as a Connection
                // MetadataException with the cause as the inner exception.
                s_Logger.Error(String.Format(CultureInfo.InvariantCulture, "Impersonation failed for {0}", m_Userid));
                s_Logger.Error("Message from exception follows:");
                s_Logger.Error("  " + e.Message);

                MetadataException mde = new MetadataException(
                    eErrorCode.Connection,
                    "Connection failed",
                    e);
                DumpConnectionInfo(mde);
                throw mde;
            }
        }

        /// <summary>
        /// Returns a list of strings for one public class name, connecting first when
        /// ConnectOnDemand is set. Unlike GetObject, it returns null instead of throwing when there
        /// is still no connection. An unknown class name raises ObjectNotSupported, with the name
        /// stored in the exception data.
        /// </summary>
        public override List<string> GetObjects(string className, string[] parms)
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat("Enter: GetObjects(className = {0}, parms = {1})", className, (parms == null) ? "null" : parms.ToString());
            }

            if (ConnectOnDemand && m_Connection == null)
            {
                Connect();
            }
            if (m_Connection == null)
            {
                return null;
            }

            List<string> ret;
            // The lock keeps concurrent callers from interleaving requests on the single COM
            // connection.
            lock (m_Sync)
            {
                switch (className)
                {
                    case "Server":
                    case "OlapServer":
                    case "StoredProcessServer":
                        // All three server classes are looked up in the same context and under the
                        // same component name; only the class name differs.
                        ret = GetServers(className, "ServerContext", "GARRETRA Application Server");
                        break;
                    case "Library":
                        ret = GetLibraries(parms);
                        break;
                    case "User":
                        ret = GetUsers();
                        break;
                    case "Group":
                        ret = GetGroups();
                        break;
                    case "Identity":
                        ret = GetIdentities(parms);
                        break;
                    case "Action":
                        ret = GetActions(parms);
                        break;
                    case "EGProject":
                    case "SGAWorkspace":
                    case "AMOExcelDocument":
                    case "AMOWordDocument":
                    case "AMOPPDocument":
                    case "InformationMap":
                    case "OMCube":
                    case "OMDataset":
                    case "OMFile":
                    case "OMLibrary":
                    case "OMFolder":
                    case "Prompt":
                    case "PromptGroup":
                    case "StoredProcess":
                    case "Report":
                    case "Dashboard":
                    case "Indicator":
                    case "StMReport":
                    case "BIReport" :
                        // These document, data and report classes all share one generic lookup
                        // keyed by the class name.
                        ret = GetOMObjects(className, parms);
                        break;
                    default:
                        MetadataException mde = new MetadataException(eErrorCode.ObjectNotSupported, "Requested object type not supported by OMS provider");
                        DumpConnectionInfo(mde);
                        // The class name is added after DumpConnectionInfo, so the exception data
                        // carries both the connection details and the rejected class.
                        mde.Data["className"] = className;
                        throw mde;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns one object's XML for Login or for a server class, and throws when no connection
        /// is available. Server lookups read parms[0], so parms needs at least one element for
        /// those classes.
        /// </summary>
        internal override string GetObject(string className, string[] parms)
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat("Enter: GetObject(className = {0}, parms = {1})", className, (parms == null) ? "null" : parms.ToString());
            }

            if (ConnectOnDemand && m_Connection == null)
            {
                Connect();
            }
            if (m_Connection == null)
            {
                throw new InvalidOperationException("Connection to metadata server is required");
            }

            string ret;
            string keyLookup;
            lock (m_Sync)
            {
                switch (className)
                {
                    case "Login":
                        // The login key found by GetLogin is discarded here; DeleteObject is the
                        // caller that uses it.
                        ret = GetLogin (parms, out keyLookup);
                        break;
                    case "Server":
                    case "OlapServer":
                    case "StoredProcessServer":
                        ret = GetServer(parms[0], className, "ServerContext");
                        break;
                    default:
                        MetadataException mde = new MetadataException(eErrorCode.ObjectNotSupported, "Requested object type not supported by Provider");
                        DumpConnectionInfo(mde);
                        mde.Data["className"] = className;
                        throw mde;
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes an object supplied as XML. Project-like classes map to a type string for
        /// PutProject, for example AMOWordDocument becomes Project.AMOWord, while Login, OMFolder,
        /// Action and OMFile each have their own writer.
        /// </summary>
        internal override void PutObject(string className, string xmlStr)
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat("Enter: PutObject(className = {0}, xmlStr = {1})", className, xmlStr);
            }

            if (ConnectOnDemand && m_Connection == null)
            {
                Connect();
            }
            if (m_Connection == null)
            {
                throw new InvalidOperationException("Connection to metadata server is required");
            }

            switch (className)
            {
                case "Login":
                    PutLogin(xmlStr);
                    break;
                case "SGAWorkspace":
                    PutProject(xmlStr, className, "Project.GaWorkspace");
                    break;
                case "EGProject":
                    PutProject(xmlStr, className, "Project.EG");
                    break;
                case "AMOExcelDocument":
                    PutProject(xmlStr, className, "Project.AMOExcel");
                    break;
                case "AMOWordDocument":
                    PutProject(xmlStr, className, "Project.AMOWord");
                    break;
                case "AMOPPDocument":
                    PutProject(xmlStr, className, "Project.AMOPowerPoint");
                    break;
                case "OMFolder":
                    PutOMFolder(xmlStr);
                    break;
                case "Action":
                    PutAction(xmlStr);
                    break;
                case "OMFile":
                    PutOMFile(xmlStr);
                    break;
                default:
                    MetadataException mde = new MetadataException(eErrorCode.ObjectNotSupported, "Requested object type not supported by Provider");
                    DumpConnectionInfo(mde);
                    mde.Data["className"] = className;
                    throw mde;
            }
        }

        /// <summary>
        /// Deletes one object by building a minimal XML reference of the form &lt;Type Id="id"/&gt;
        /// and passing it to DeleteMetadata. Public class names map to metadata types, so OMFolder
        /// with parms[0] = F1 gives &lt;Tree Id="F1"/&gt;.
        /// </summary>
        internal override void DeleteObject(string className, string[] parms)
        {
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat("Enter: DeleteObject(className = {0}, parms = {1})", className, (parms == null) ? "null" : parms.ToString());
            }

            if (ConnectOnDemand && m_Connection == null)
            {
                Connect();
            }
            if (m_Connection == null)
            {
                throw new InvalidOperationException("Connection to metadata server is required");
            }
    
            string objName;
            string loginID;
            switch (className)
            {
                case "Login":
                    // A login is deleted only when GetLogin found its ID and the returned XML has
                    // no <Group> element; otherwise the method returns without deleting anything.
                    string xmlStr = GetLogin(parms, out loginID);
                    if (loginID != null && xmlStr.IndexOf("<Group>", StringComparison.OrdinalIgnoreCase) == -1)
                    {
                        objName = string.Format(CultureInfo.InvariantCulture,
                            "<{0} Id=\"{1}\"/>", "Login", loginID);
                    }
                    else
                    {
                        return;
                    }
                    break;
                case "OMFolder":
                    // A folder that is not empty is refused with FolderNotEmpty and its ID in the
                    // data, so its contents must be deleted first.
                    if (! IsFolderEmpty(parms[0]))
                    {
                        MetadataException folderException = new MetadataException(eErrorCode.FolderNotEmpty, "Folder contains objects and/or sub folders");
                        DumpConnectionInfo(folderException);
                        folderException.Data["folderName"] = parms[0];
                        throw folderException;
                    }
                    objName = string.Format(CultureInfo.InvariantCulture, "<{0} Id=\"{1}\"/>", "Tree", parms[0]);
                    break;
                case "EGProject" :
                case "AMOExcelDocument":
                case "AMOWordDocument":
                case "AMOPPDocument":
                case "SGAWorkspace":
                    // All project-like document classes are stored as ClassifierMap objects.
                    objName = string.Format(CultureInfo.InvariantCulture,
                        "<{0} Id=\"{1}\"/>", "ClassifierMap", parms[0]);
                    break;
                case "Library":
                    objName = string.Format(CultureInfo.InvariantCulture,
                        "<{0} Id=\"{1}\"/>", "GARRETRALibrary", parms[0]);
                    break;
                case "Action":
                    objName = string.Format(CultureInfo.InvariantCulture,
                        "<{0} Id=\"{1}\"/>", "ApplicationAction", parms[0]);
                    break;
                case "Report":
                    objName = string.Format(CultureInfo.InvariantCulture,
                        "<{0} Id=\"{1}\"/>", "Transformation", parms[0]);
                    break;
                default:
                    MetadataException mde = new MetadataException(eErrorCode.ObjectNotSupported, "Requested object type not supported by Provider");
                    DumpConnectionInfo(mde);
                    mde.Data["className"] = className;
                    throw mde;
            }

            DeleteMetadata(objName, "");
        }

        /// <summary>
        /// Retrieves the ID of the repository containing the object with a specified object ID.
        /// </summary>
        /// <remarks>
        /// This method scans the object's ID to extract the portion that uniquely identifies the repository.
        /// The method then uses its RepositoriesById variable to find and return the repository XML.
        /// </remarks>
        /// <param name="objectID">String. The ID of the object for which to retrieve the corrresponding repository.</param>
        /// <returns>String. The ID of the repository that contains the object.</returns>
        public string GetRepositoryForObject(string objectID)
        {
            if (String.IsNullOrEmpty(objectID))
            {
                throw new ArgumentNullException("objectID");
            }

            // Strip off the local portion of the object ID, leaving just enough to identify the repository.
            string repositoryIDMask = "A0000001." + objectID.Substring(0, objectID.IndexOf('.'));
            
            // The key is the fixed prefix plus everything before the first dot. For example,
            // object ID "A5B6C7D8.AA000001" gives the key "A0000001.A5B6C7D8". The ID must contain
            // a dot, or Substring throws; an unknown key raises InvalidOperationException naming
            // that key.
            if (!m_RepositoriesById.ContainsKey(repositoryIDMask))
            {
                throw new InvalidOperationException("Repository not found. ID = " + repositoryIDMask);
            }

            return m_RepositoriesById[repositoryIDMask];
        }

        /// <summary>
        /// GetServices treats a null value here as a PUBLIC login.
        /// </summary>
        public OMSObject Person
        {
            get { return m_OMSPerson; }
        }

        public string FoundationID
        {
            get { return m_FoundationID; }
        }

        /// <summary>
        /// Falls back to DefaultAuth when m_Parm is null or empty.
        /// </summary>
        public string AuthDomain
        {
            get { return string.IsNullOrEmpty(m_Parm) ? "DefaultAuth" : m_Parm; }
        }

        /// <summary>
        /// True only after GetServices has found the web services URI; Disconnect does not reset
        /// it.
        /// </summary>
        public bool HasWIP
        {
            get { return !string.IsNullOrEmpty(m_WIPURI); }
        }

        /// <summary>
        /// Follows the current host order, so it can change after MakeConnection moves failed hosts
        /// to the end or after UpdateClusterTopology replaces the list.
        /// </summary>
        public override string DisplayName
        {
            get { return m_HostsAndPorts.DisplayString; }
        }

        /// <summary>
        /// Start creates the trace object only once, and later Starts reuse it. Stop only clears
        /// the flag and keeps the gathered results. Clear empties the results if a trace exists.
        /// </summary>
        public override eTraceCmd Trace
        {
            set
            {
                switch (value)
                {
                    case eTraceCmd.Start:
                        if (m_Trace == null) {
                            m_Trace = new OMSTrace(this);
                        }
                        m_fTrace = true;
                        break;
                    case eTraceCmd.Stop:
                        m_fTrace = false;
                        break;
                    case eTraceCmd.Clear:
                        if (m_Trace != null) {
                            m_Trace.Clear();
                        }
                        break;
                }
            }
        }

        public override string TraceData
        {
            // Null when tracing was never started.
            get { return (m_Trace == null) ? null : m_Trace.Results; }
        }

        /// <summary>
        /// Asks the connected server for its status XML. A zero return code gives that XML wrapped
        /// in a ProviderStatus element; any other code gives an empty string.
        /// </summary>
        public override string ServerStatus
        {
            get
            {
                SASOMI.IServer svr = m_iOMI as SASOMI.IServer;
                string xmlStatus;
                int ret = svr.Status(String.Empty, out xmlStatus, String.Empty);
                if (ret == 0)
                {
                    return "<ProviderStatus>" + xmlStatus + "</ProviderStatus>";
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Attaches the provider name, hosts, ports and user ID to an exception's Data so callers
        /// can report the connection; the password is not included.
        /// </summary>
        private void DumpConnectionInfo(Exception ex)
        {
            ex.Data["m_ProviderName"] = m_ProviderName;
            ex.Data["m_HostNames"] = m_HostsAndPorts.Hosts;
            ex.Data["m_Ports"] = m_HostsAndPorts.Ports;
            ex.Data["m_Userid"] = m_Userid;
        }

        
        /// <summary>
        /// Works through m_HostsAndPorts from the front and always tries index 0. A failing host is
        /// removed and remembered, so for hosts [a, b, c], where a fails and b succeeds, the list
        /// ends as [b, c, a]. The working host therefore ends up first, which UpdateClusterTopology
        /// relies on.
        /// </summary>
        private void MakeConnection()
        {
            s_Logger.Debug("Enter: MakeConnection()");

            // V7.2, RF# EBI-16808
            // When the method tries to connect to the metadata server host, it chooses the first host 
            // from the m_HostsAndPorts collection. If the connection fails, the method removes the host
            // being unreachable and tries to connect to the other host defined in the collection. If all
            // attempts fail, a corresponding error message returns.
            // This behavior does not take into account hosts that could be available at a later point.
            s_Logger.InfoFormat(
                "Preparing to make connection to OMS Provider. " + 
                "There are {0} nodes in this cluster: {1}",
                m_HostsAndPorts.Items.Count,
                m_HostsAndPorts.DisplayString);

            // Will hold the hosts that returned errors during the connection attempts.
            HostPortSet badConnections = new HostPortSet();

            // Will temporarily hold an exception thrown by attempting to make a connection to one of the provider's hosts.
            MetadataException lastBadConnectionException = null;

            while (m_HostsAndPorts.Items.Count > 0)
            {
                // By default this value points to the first host in the m_HostsAndPorts collection.
                lastBadConnectionException = null;
                HostPortPair connectionCandidate = m_HostsAndPorts.Items[0];

                try
                {
                    MakeConnection(connectionCandidate.Host, connectionCandidate.Port);
                    s_Logger.InfoFormat("Connection successful. {0}", connectionCandidate.DisplayString);
                }
                catch (MetadataException mde)
                {
                    lastBadConnectionException = mde;

                    // A user cancel stops the loop at once without removing that host; earlier
                    // failures are still appended, and the cancel exception is thrown.
                    if (mde.ErrorCode == eErrorCode.UserCancel)
                    {
                        break;
                    }

                    // Set the host as bad and retry with the next one in the list of active hosts.
                    badConnections.Items.Add(connectionCandidate);
                    m_HostsAndPorts.Items.RemoveAt(0);

                    s_Logger.InfoFormat("Connection failed. {0}", connectionCandidate.DisplayString);

                    // Try with the next host.
                    continue;
                }

                // Reached only after a successful attempt.
                break;
            }

            // Once a connection has been made (or if all have failed) add back the bad hosts to the collection 
            // of valid hosts for this provider.                
            m_HostsAndPorts.Items.AddRange(badConnections.Items);

            // If every host failed, the list returns to its original order, since failures were
            // appended in the order tried, and the last host's exception is thrown.
            if (lastBadConnectionException != null)
            {
                throw lastBadConnectionException;
            }

            // Runs only after a successful connection, because it queries the server and takes
            // index 0 as the active host.
            UpdateClusterTopology();

            s_Logger.Debug("Exit: MakeConnection()");
        }


        /// <summary>
        /// Opens one COM connection to a given host and port. With user/password authentication, an
        /// empty user ID or either of two COM error codes starts the credential prompt. The
        /// connect-failed event fires, then the credentials event lets a handler supply values or
        /// cancel, and the method calls itself with the same host. This repeats until it connects,
        /// the user cancels, or another failure occurs, which is wrapped as a Connection
        /// MetadataException.
        /// </summary>
        private void MakeConnection(string host, int port)
        {
            s_Logger.InfoFormat("Called MakeConnection for host={0}, port={1}", host, port);
            
            try
            {
                if (m_AuthType == eAuthType.UserPassword && String.IsNullOrEmpty(m_Userid))
                {
                    // Thrown only to reach the catch below, where it takes the credential-prompt
                    // path.
                    throw new UnauthorizedAccessException();
                }

                GARRETRAObjectManager.ObjectFactoryMulti2 factory = new GARRETRAObjectManager.ObjectFactoryMulti2Class();
                factory.UseXMLInErrorInfo = false;

                // Adding support for Application Name to be used by Notes 36748 and 37199. Added try catch around this code block as 
                // this will help in two way 1- Now the console user can supress this (modify in config). 2- If thic cast fails on users end
                // they will not have any function failure.
                string suppresAppName = GARRETRA.EC.Utilities.SystemSettings.Get("Directory.SuppressAppName");                
                // The comparison goes through ToUpper, so "true" in any letter case suppresses
                // sending the application name.
                if (suppresAppName.ToUpper() != "TRUE")
                {
                    try
                    {
                        GARRETRAObjectManager.IApplicationNameContext appNameCxt = factory as GARRETRAObjectManager.IApplicationNameContext;
                        if (appNameCxt != null)
                        {
                            appNameCxt.ApplicationName = ApplicationName;
                        }
                    }
                    catch (System.InvalidCastException ex)
                    {
                        // A failed cast only logs a warning; the connection goes ahead without an
                        // application name.
                        s_Logger.Warn("Exception caught attempting to set ApplicationName. Suspect the Integration Technologies Client needs updated.\r\n", ex);
                    }
                }

                GARRETRAObjectManager.ServerDef svrDef = new GARRETRAObjectManager.ServerDefClass();
                svrDef.ClassIdentifier = GARRETRA.EC.Directory.Metadata.OMSProvider.c_OMRV92CLSID;  
                svrDef.MachineDNSName = host;
                svrDef.Port = port;
                svrDef.Protocol = GARRETRAObjectManager.Protocols.ProtocolBridge;

                // If not "Default", return value is username = null and password = (the serialized authtoken string)
                if (m_AuthType == eAuthType.IWA)
                {
                    // Integrated authentication clears the stored credentials, so the factory
                    // receives nulls and uses the security package settings instead.
                    svrDef.BridgeSecurityPackage = m_SecurityPackage.ToString();
                    svrDef.BridgeServicePrincipalName = m_ServicePrincipalName;
                    svrDef.BridgeSecurityPackageList = m_SecurityPackageList;
                    m_Userid = null;
                    m_Password = null;
                }
          
                s_Logger.Info(String.Format(CultureInfo.InvariantCulture, "Connecting to provider [{0}]", DisplayName));
                try
                {
                    // The display name labels the created connection; under integrated
                    // authentication the user ID and password passed here are null.
                    m_iOMI = (SASOMI.IOMI)factory.CreateObjectByServer(DisplayName, true, svrDef, m_Userid, m_Password);
                }
                catch (OutOfMemoryException oe)
                {
                    // An out-of-memory error is logged with a hint and rethrown, and the outer
                    // catch then wraps it like any other failure.
                    s_Logger.Info("Received OutOfMemory exception using ObjectFactory. Is GARRETRA Note 40593 applicable?", oe);
                    throw;
                }

                // The previous impersonation connection is released only once the new connection
                // exists.
                if (m_iTrustOMI != null && Marshal.IsComObject(m_iTrustOMI))
                {
                    Marshal.FinalReleaseComObject(m_iTrustOMI);
                }
            }
            catch (Exception e)
            {
                s_Logger.Error(String.Format(CultureInfo.InvariantCulture, "Connection failed to {0}:{1} as {2}", host, port, m_Userid));
                s_Logger.Error("Message from exception follows:");
                s_Logger.Error("  " + e.Message);

                COMException ce = e as COMException;
                // Credential prompting never applies under integrated authentication; there, every
                // failure becomes a Connection error.
                if (m_AuthType != eAuthType.IWA
                    && ((e is UnauthorizedAccessException)
                    || (ce != null && (ce.ErrorCode == -2147023570 || ce.ErrorCode == -2147217407))))
                {
                    FireProviderConnectFailed();

                    // Prompt user for credentials and retry
                    CredentialsEventArgs cea = new CredentialsEventArgs(this);
                    FireCredentialsNeeded(cea);

                    if (cea.Cancel)
                    {
                        throw new MetadataException(
                            eErrorCode.UserCancel,
                            "Request for login credentials canceled by user");
                    }

                    // Retries the same host with whatever credentials the event handler stored.
                    MakeConnection(host, port);
                }
                else
                {
                    MetadataException mde = new MetadataException(
                        eErrorCode.Connection,
                        "Connection failed",
                        e);
                    DumpConnectionInfo(mde);
                    throw mde;
                }
            }
        }


        /// <summary>
        /// Given a connection to the GARRETRA Metadata server, update the cluster topology. The connection information was likely
        /// loaded from the local configuration file, and may have changed since last time.
        /// </summary>
        private void UpdateClusterTopology()
        {
     
            // get local connection
          
            HostPortPair localConnection = m_HostsAndPorts.Items[0];
            // Index 0 is the host MakeConnection just reached.
            if (s_Logger.IsDebugEnabled)
            {
                s_Logger.DebugFormat("Active connection: {0}", localConnection.DisplayString);
            }

            // get remote connection(s)
            HostPortSet remoteConnections = this.GetClusterConnections();

            HostPortSet localConnections = m_HostsAndPorts;

            // A single host both locally and on the server means there is no cluster, so the list
            // is left as it is.
            if (remoteConnections.Items.Count == 1 && localConnections.Items.Count == 1)
            {
                // no cluster
                return;
            }

            // If the active host is the 'localhost' reserved keyword it is not possible to continue with this process.
            if (string.Compare(localConnection.Host, "localhost", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                return;
            }

            if (remoteConnections.SetsAreEqual(localConnections))
            {
                // not different connections
                return;
            }

            // The server's list replaces the local one only when it contains the active host or
            // shares hosts with the local list. For example, local [h1, h2] with h1 active and
            // server [h2, h3, h1] gives [h1, h2, h3] after h1 is moved to the front. With no
            // overlap, the local list is kept.
            if (remoteConnections.Items.Contains(localConnection) || HostPortSet.Intersect(remoteConnections, localConnections))
            {
                this.m_HostsAndPorts.Items.Clear();
                this.m_HostsAndPorts.Items.AddRange(remoteConnections.Items);

                if (this.m_HostsAndPorts.Items[0].Equals(localConnection) == false
                    && this.m_HostsAndPorts.Items.Contains(localConnection))
                {
                    // promote to head of list (prefer original best connection, if available)
                    int localIndex = this.m_HostsAndPorts.Items.IndexOf(localConnection);
                    HostPortPair hostPortPair = this.m_HostsAndPorts.Items[localIndex];
                    this.m_HostsAndPorts.Items.RemoveAt(localIndex);
                    this.m_HostsAndPorts.Items.Insert(0, hostPortPair);
                }
            }
        }


        /// <summary>
        /// Get the active hosts in the cluster
        /// </summary>
        /// <returns>Returns populated HostPortSet if connection info found, otherwise empty set is returned</returns>
        private HostPortSet GetClusterConnections()
        {
            // Reads the server's own cluster definition and returns an empty set when there is
            // none, when there are several, or when the definition has no components. Each
            // component that has a connection adds the host and port of its first connection.
            HostPortSet result = new HostPortSet();

            // Selects logical servers with the same class identifier used for connecting that
            // belong to the named server context.
            string search = "<XMLSelect search=\"LogicalServer["
                + "@ClassIdentifier='" + c_OMRV92CLSID + "']"
                + "[UsedByComponents/ServerContext"
                + "[@Name = 'GARRETRAMeta']]\"/>";

            // The templates make the query also return each server's components, their source
            // connections, and the host and port attributes.
            string templates = "<Templates>"
                + "<LogicalServer>" 
                + "<UsingComponents/>" 
                + "</LogicalServer>" 
                + "<ServerComponent>" 
                + "<SourceConnections/>" 
                + "</ServerComponent>" 
                + "<TCPIPConnection HostName='' Port=''/>" 
                + "</Templates>";

            IOMSObject iobj = (IOMSObject)this;
            // Goes through this provider's IOMSObject implementation, so the query uses the
            // connection just made.
            Collection<OMSObject> logicalServers = iobj.GetObjects("LogicalServer", search + templates);

            // Skip if GARRETRAMeta/LogicalServer not found
            if (logicalServers.Count == 0)
            {
                s_Logger.Info("Did not find GARRETRAMeta logical server. Unable to detect cluster configuration.");
                return result;
            }

            // Skip if multiple GARRETRAMeta/Logical servers found
            if (logicalServers.Count > 1)
            {
                s_Logger.Error("Multiple metadata servers were found for the GARRETRAMeta ServerContext. " 
                    + "Unable to detect cluster configuration.");
                return result;
            }

            OMSObject logicalServer = logicalServers[0];
          
            // Skip if no connections on GARRETRAMeta/LogicalServer
            if (!logicalServer.Associations.ContainsKey("UsingComponents"))
            {
                s_Logger.Error(
                    "No ServerComponents found for the GARRETRAMeta Logical server, logicalServerID = "
                    + logicalServer.ID);
                return result;
            }

            s_Logger.InfoFormat("Found {0} ServerComponents in the LogicalServer.",
                logicalServer.Associations["UsingComponents"].Objects.Count);

            foreach (OMSObject serverComponent in logicalServer.Associations["UsingComponents"].Objects)
            {
                // Components without connections are skipped; when there are several connections,
                // only the first is used.
                if (serverComponent.Associations.ContainsKey("SourceConnections") == false || serverComponent.Associations["SourceConnections"].Objects.Count == 0)
                {
                    s_Logger.Info("Did not find a TCPIP connection on server; skipping. ServerComponent ID = "
                        + serverComponent.ID);
                    continue;
                }
                if (serverComponent.Associations["SourceConnections"].Objects.Count > 1)
                {
                    s_Logger.Info("Found multiple TCPIP connections on server. Using first one. ServerComponent ID = "
                        + serverComponent.ID);
                }
                OMSObject tcpipConnection = serverComponent.Associations["SourceConnections"].Objects[0];
                // The entry is skipped only when both Port and HostName are absent.
                if (tcpipConnection.Attributes.ContainsKey("Port") == false
                    && tcpipConnection.Attributes.ContainsKey("HostName") == false)
                {
                    s_Logger.Info("Did not find host and port on TCPIP connection on server. Skipping. ServerComponent ID = "
                        + serverComponent.ID);
                }
                else
                {
                    result.Items.Add(new HostPortPair(
                        tcpipConnection.Attributes["HostName"],
                        tcpipConnection.Attributes["Port"]));
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up the service software component in the foundation repository and records its Id.
        /// It then looks for the web services URI and, if one is found, creates an unsecured
        /// service registry from it. A missing service component is fatal, but any error in the
        /// second step is only logged, leaving HasWIP false.
        /// </summary>
        private void GetServices()
        {
            XmlDocument xd = new XmlDocument();
            string strXML;
            string xmlSelect = "<XMLSelect search=\"*[@Name='BIP Service']\"/>";
            m_iOMI.GetMetadataObjects(m_FoundationID, "SoftwareComponent", out strXML, "GARRETRA", c_OMSFlags, xmlSelect);
            // The answer's last child holds the matching components; no children means nothing
            // matched.
            xd.LoadXml(strXML);
            if (!xd.LastChild.HasChildNodes)
            {
                // PUBLIC does not have basic authorization to read BIPService. This case happens
                // during initialization when logging on to metadata as PUBLIC, which a null m_OMSPerson
                // indicates.
                if (m_OMSPerson == null)
                {
                    throw new MetadataException(eErrorCode.UserNotDefined, "PUBLIC user is lacking basic authorization to continue");
                }
                throw new MetadataException(eErrorCode.CorruptMetadata, "BIP Service Software Component is missing");
            }
            // Only the first matching component is used.
            XmlNode swcomp = xd.LastChild.ChildNodes[0];
            m_BIPServiceID = swcomp.Attributes["Id"].Value;

            try
            {
                s_Logger.Info("Searching for WIP URL");
                Uri uri = GetSoftwareComponentURI("Web Infra Platfrm Soap Svcs", true);
                // A null URI means the component is absent, which is logged but is not an error.
                if (uri == null)
                {
                    s_Logger.Info("WIP Software Component not found");
                }
                else
                {
                    m_WIPURI = uri.ToString();
                    m_ServiceRegistryUnsecured = new GARRETRAServiceRegistry(new Uri(m_WIPURI), null);
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Exception while connecting to WIP.", ex);
            }
        }

        /// <summary>
        /// True only for one specific COM error code, and only while Connected, so failures during
        /// Restore or after Disconnect do not start another restore.
        /// </summary>
        private bool NeedRestore(Exception ex)
        {
            COMException ce = ex as COMException;

            return (ce != null && ce.ErrorCode == -2147417848 && m_State == eConnectionState.Connected);
        }

        /// <summary>
        /// Rebuilds the COM link after a lost connection. Setting Restore before Connect makes
        /// Connect skip Initialize and the connected event. Clearing m_Connection and m_iOMSObject
        /// first drops the references to the dead connection, and Connect sets the state back to
        /// Connected.
        /// </summary>
        private void Restore()
        {
            // Connection lost to server - Addin caused COM error (GARRETRA Note 49314 & 51409)
            // Restore sequence
            s_Logger.Warn("Lost connection detected - automatic restore initiated");
            m_State = eConnectionState.Restore;
            m_iOMSObject = null;
            m_Connection = null;
            Connect();
        }

        /// <summary>
        /// Logs an object that could not be processed, showing an empty name or public type as
        /// &lt;no value&gt;; the class and ID are logged unchanged. This overload takes a plain
        /// message.
        /// </summary>
        private static void LogMetadataError(
            string name,
            string publicType,
            string className,
            string id,
            string msg)
        {
            name = String.IsNullOrEmpty(name) ? "<no value>" : name;
            publicType = String.IsNullOrEmpty(publicType) ? "<no value>" : publicType;

            s_Logger.Warn(c_BadMetadata);
            s_Logger.Warn(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "  Name = {0}, PublicType = {1}, Class = {2}, ID = {3}",
                    name, publicType, className, id));
            s_Logger.Warn(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "  Exception: {0}",
                    msg));
        }

        /// <summary>
        /// Produces the same output as the string overload, using the exception's message, and then
        /// adds its stack trace.
        /// </summary>
        private static void LogMetadataError(
            string name,
            string publicType,
            string className,
            string id,
            Exception e)
        {
            name = String.IsNullOrEmpty(name) ? "<no value>" : name;
            publicType = String.IsNullOrEmpty(publicType) ? "<no value>" : publicType;

            s_Logger.Warn(c_BadMetadata);
            s_Logger.Warn(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "  Name = {0}, PublicType = {1}, Class = {2}, ID = {3}",
                    name, publicType, className, id));
            s_Logger.Warn(
                String.Format(
                    CultureInfo.InvariantCulture,
                    "  Exception: {0}",
                    e.Message));

            s_Logger.Warn(e.StackTrace);
        }
    }
}
