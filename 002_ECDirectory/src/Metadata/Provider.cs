/*
 * Holds a metadata connection profile: its hosts and ports, authentication mode, credentials and
 * security package settings. It also declares the virtual connect and object operations that
 * derived providers override. A profile is built either from explicit arguments or from an XML
 * profile node, and ToXElement writes it back out as a Profile element in a matching layout.
 * Derived classes raise connection events through the protected Fire methods and store their live
 * connection in m_Connection, which is what IsConnected and the lazy Connection getter read. A
 * rename is held in m_NewProviderName and only replaces ProviderName when FinalizeRename is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

using GARRETRA.EC.Directory.Metadata.Utilities;
using GARRETRA.EC.Utilities.Misc;

namespace GARRETRA.EC.Directory.Metadata
{
    public abstract class Provider
    {
        #region Fields
        /// <summary>
        /// Backing delegates for the internal events declared further down; the Fire methods invoke
        /// them with this provider as the sender.
        /// </summary>
        private event EventHandler<ProviderEventArgs> m_ProviderConnected;
        private event EventHandler<ProviderEventArgs> m_ProviderConnectFailed;
        private event CredentialsDelegate m_CredentialsNeeded;

        internal string m_ProviderName = null;
        internal string m_NewProviderName = null;
        internal string m_Description = null;
        internal eAuthType m_AuthType = eAuthType.None;
        /// <summary>
        /// Starts as "PUBLIC" and changes only through the internal UserName setter; none of the
        /// constructors touch it.
        /// </summary>
        internal string m_UserName = "PUBLIC";
        /// <summary>
        /// Ordered host/port list; HostName and Port read its first entry, HostNames and Ports read
        /// its combined text.
        /// </summary>
        internal HostPortSet m_HostsAndPorts = new HostPortSet();
        internal string m_Userid = null;
        internal string m_Password = null;
        internal string m_Parm = null;
        internal string m_DefaultServer = null;
        internal bool m_SaveLogin;
        internal object m_Connection = null; // Not used here, returned by derived class. Maintains recent connect status
        internal eSecurityPackage m_SecurityPackage = eSecurityPackage.Negotiate;
        /// <summary>
        /// Comma-separated package names, Kerberos then NTLM by default; ToXElement writes it only
        /// for IWA profiles.
        /// </summary>
        internal string m_SecurityPackageList = c_SecurityPackageList;
        internal string m_ServicePrincipalName = String.Empty;
        protected const string c_SecurityPackageList = "Kerberos,NTLM";

        protected Regex m_HostPortRegex = new Regex(@"\s+",
            RegexOptions.Compiled);

        public enum eAuthType { IWA, None, UserPassword }
        public enum eSecurityPackage { Negotiate, Kerberos, NTLM }

        #endregion

        #region Internal constructors
        /// <summary>
        /// Used by NullProvider: defaults to IWA with logins saved and adds no hosts, so HostName
        /// and Port return empty strings until hosts are set.
        /// </summary>
        internal Provider()
        {
            m_AuthType = eAuthType.IWA;
            m_SaveLogin = true;
            ConnectOnDemand = false;
        }
        /// <summary>
        /// Seeds the host list with exactly one pair. AuthType keeps the field default None and
        /// SaveLogin stays false unless the longer overload below assigns them.
        /// </summary>
        internal Provider(string hostname, string port, string userid, string password, string parm,
            eSecurityPackage secPkg = eSecurityPackage.Negotiate, string servicePrincipalName = "", string securityPkgList = c_SecurityPackageList)
        {
            m_HostsAndPorts.Items.Add(new HostPortPair(hostname, port));
            m_Userid = userid;
            m_Password = password;
            m_Parm = parm;
            m_SecurityPackage = secPkg;
            m_SecurityPackageList = securityPkgList;
            m_ServicePrincipalName = servicePrincipalName;
            ConnectOnDemand = false;
        }
        /// <summary>
        /// Chains to the connection-only constructor first, so the host pair, credentials and
        /// security settings are in place before the profile name, description, auth type and save
        /// flag are assigned.
        /// </summary>
        internal Provider(string providerName, string description, eAuthType authType, string hostname, string port, string userid,
            string password, string parm, string defaultServer, bool saveLogin,
            eSecurityPackage secPkg = eSecurityPackage.Negotiate, string servicePrincipalName = "", string securityPkgList = c_SecurityPackageList)
            : this(hostname, port, userid, password, parm, secPkg, servicePrincipalName, securityPkgList)
        {
            m_ProviderName = providerName;
            m_Description = description;
            m_AuthType = authType;
            m_DefaultServer = defaultServer;
            m_SaveLogin = saveLogin;
            ConnectOnDemand = false;
        }

        /// <summary>
        /// Reads one profile node, matching child element names exactly. Unknown elements are
        /// ignored, and an element with no text child leaves the previous value. Unlike the
        /// parameterless constructor, authentication defaults to UserPassword rather than IWA.
        /// </summary>
        internal Provider(XmlNode node)
        {
            string strHost = null;
            string strPort = null;
            m_SaveLogin = true;  // Default all logins to be saved
            m_AuthType = eAuthType.UserPassword; // Default authentication type
            ConnectOnDemand = false;

            foreach (XmlNode n in node.ChildNodes)
            {
                string strName = n.Name;
                switch (strName)
                {
                    case "Name":
                        if (n.FirstChild != null)
                        {
                            m_ProviderName = n.FirstChild.Value;
                        }
                        break;
                    // HostName and Port are only collected here and applied after the loop, so
                    // their position among the other elements does not matter.
                    case "HostName":
                        strHost = (n.FirstChild != null) ? n.FirstChild.Value : strHost;
                        break;
                    case "Port":
                        strPort = (n.FirstChild != null) ? n.FirstChild.Value : strPort;
                        break;
                    case "Hosts":
                        // Every child of Hosts must carry both machine and port attributes,
                        // because Value is read from each attribute without a null check.
                        foreach (XmlNode child in n.ChildNodes)
                        {
                            string machine = child.Attributes["machine"].Value;
                            string port = child.Attributes["port"].Value;

                            m_HostsAndPorts.Items.Add(new HostPortPair(machine, port));
                        }
                        break;
                    case "Description":
                        Description = (n.FirstChild != null) ? n.FirstChild.Value : Description;
                        break;
                    case "UseIWA":
                        if (n.FirstChild != null)
                        {
                            // Convert.ToBoolean accepts True or False in any letter case: true
                            // selects IWA and false selects UserPassword. Any other text throws
                            // FormatException.
                            AuthType = Convert.ToBoolean(n.FirstChild.Value,
                                CultureInfo.InvariantCulture) ? eAuthType.IWA : eAuthType.UserPassword;
                        }
                        break;
                    case "User":
                        if (n.FirstChild != null)
                        {
                            m_Userid = n.FirstChild.Value;
                        }
                        break;
                    case "Password":
                        if (n.FirstChild != null)
                        {
                            m_Password = n.FirstChild.Value;
                        }
                        break;
                    case "Parm":
                        Parm = (n.FirstChild != null) ? n.FirstChild.Value : Parm;
                        break;
                    case "DefaultServer":
                        DefaultServer = (n.FirstChild != null) ? n.FirstChild.Value : DefaultServer;
                        break;
                    case "SaveLogin":
                        // Only the exact text "True" (bool.TrueString, compared case-sensitively)
                        // keeps saving on, so "true" or "1" turns it off. ToXElement writes
                        // bool.ToString(), which produces "True" or "False", so a written profile
                        // reads back the same way.
                        SaveLogin = (n.FirstChild != null) ? n.FirstChild.Value.Equals(bool.TrueString) : SaveLogin;
                        break;
                    case "SecurityPackage":
                        // Enum.Parse here is case-sensitive: "Kerberos" parses, while "kerberos"
                        // or an unknown name throws ArgumentException.
                        SecurityPackage = (n.FirstChild == null) ? SecurityPackage
                            : (eSecurityPackage)Enum.Parse(
                                typeof(eSecurityPackage), n.FirstChild.Value);
                        break;
                    case "ServicePrincipalName":
                        ServicePrincipalName = n.FirstChild != null
                            ? n.FirstChild.Value
                            : ServicePrincipalName;
                        break;
                    case "SecurityPackageList":
                        if (n.FirstChild != null)
                        {
                            m_SecurityPackageList = n.FirstChild.Value;
                        }
                        break;
                }
            }
            // The single HostName/Port pair is handed to Populate after all Hosts entries have
            // been read.
            if (strHost != null)
            {
                m_HostsAndPorts.Populate(strHost, strPort);
            }
            // Guarantees at least one host: a profile with neither a Hosts nor a HostName element
            // gets localhost on port 8561.
            if (m_HostsAndPorts.Items.Count == 0)
            {
                m_HostsAndPorts.Items.Add(new HostPortPair("localhost", 8561));
            }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Builds a Profile element with Name, Description, Type "OMS", a Hosts element holding one
        /// Host per pair, and UseIWA. The optional elements after it depend on the auth type and on
        /// which fields are filled.
        /// </summary>
        internal virtual XElement ToXElement(bool includeCredentials, bool maskPassword)
        {
            var profile = new XElement("Profile"
                , new XElement("Name", ProviderName)
                , new XElement("Description", Description)
                , new XElement("Type", "OMS")
                , new XElement("Hosts",
                    from hostPortPair in m_HostsAndPorts.Items
                    select new XElement("Host",
                        new XAttribute("machine", hostPortPair.Host),
                        new XAttribute("port", hostPortPair.Port)
                    )
                )
                , new XElement("UseIWA", (AuthType == eAuthType.IWA).ToString())
            );
            // Credentials are written only for UserPassword profiles that save logins, and only
            // when includeCredentials is true. maskPassword then drops the Password element but
            // keeps User. The password is passed through GARRETRAEncryption.Encrypt before being
            // written.
            if (AuthType == eAuthType.UserPassword)
            {
                profile.Add(new XElement("SaveLogin", SaveLogin.ToString()));
                if (SaveLogin)
                {
                    if (includeCredentials)
                    {
                        profile.Add(new XElement("User", Userid));
                        if (!maskPassword)
                        {
                            profile.Add(new XElement("Password", Password != null ?
                                GARRETRAEncryption.Encrypt(Password) :
                                (string)null));
                        }
                    }
                }
            }
            // IWA profiles get the three security elements instead of any login data; a profile
            // with AuthType None gets neither group.
            if (AuthType == eAuthType.IWA)
            {
                profile.Add(
                    new XElement("SecurityPackage", SecurityPackage.ToString())
                    , new XElement("ServicePrincipalName", ServicePrincipalName)
                    , new XElement("SecurityPackageList", SecurityPackageList)
                );
            }
            // Parm and DefaultServer are left out when null, empty or whitespace, so they never
            // appear as empty elements.
            if (!String.IsNullOrWhiteSpace(m_Parm))
            {
                profile.Add(new XElement("Parm", m_Parm));
            }
            if (!String.IsNullOrWhiteSpace(DefaultServer))
            {
                profile.Add(new XElement("DefaultServer", DefaultServer));
            }
            return profile;
        }
        #endregion

        #region Protected methods
        protected void FireProviderConnected()
        {
            if (m_ProviderConnected != null)
            {
                m_ProviderConnected(this, new ProviderEventArgs(this));
            }
        }
        protected void FireProviderConnectFailed()
        {
            if (m_ProviderConnectFailed != null)
            {
                m_ProviderConnectFailed(this, new ProviderEventArgs(this));
            }
        }
        /// <summary>
        /// Hands ea to the handler by reference. When no handler is attached this throws a
        /// Connection-coded MetadataException whose inner exception is Authentication-coded, so a
        /// connect that needs credentials fails at this point.
        /// </summary>
        protected void FireCredentialsNeeded(CredentialsEventArgs ea)
        {
            if (m_CredentialsNeeded != null)
            {
                m_CredentialsNeeded(this, ref ea);
            }
            else
            {
                throw new MetadataException(eErrorCode.Connection,
                    "No event handler available for credentials",
                    new MetadataException(eErrorCode.Authentication,
                    "Unable to authenticate user. No event handler available for credentials."));
            }
        }
        #endregion

        #region Public methods
        // Set the hosts and ports using discrete strings
        public void SetHostsAndPorts(string hostNames, string ports)
        {
            // Delegates parsing of both strings to HostPortSet.Populate, the same routine the XML
            // constructor uses for HostName and Port.
            m_HostsAndPorts.Populate(hostNames, ports);
        }

        /// <summary>
        /// IsConnected and Connection read m_Connection, so an override changes the connection
        /// state through that field, as NullProvider.Connect does.
        /// </summary>
        public virtual void Connect() { }
        public virtual void Disconnect() { }
        // GetObjects returns a collection of xml strings representing zero or more objects
        public virtual List<string> GetObjects(string className, string[] parms)
        { return null; }
        /// <summary>
        /// Base implementations return null or do nothing; only overrides give these operations any
        /// effect.
        /// </summary>
        internal virtual string GetObject(string className, string[] parms)
        { return null; }
        internal virtual void PutObject(string className, string xmlStr) { }
        internal virtual void DeleteObject(string className, string[] parms) { }
        internal virtual void Clear() { }
        #endregion

        #region Public properties
        public bool ConnectOnDemand
        {
            get;
            set;
        }

        /// <summary>
        /// Null is rejected. The first assignment sets the name directly, but later assignments are
        /// staged in m_NewProviderName, so ProviderName keeps returning the old name until
        /// FinalizeRename runs.
        /// </summary>
        public string ProviderName
        {
            get { return m_ProviderName; }
            internal set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(
                        "value", "ProviderName cannot be null");
                }
                if (m_ProviderName != null)
                {
                    // Renaming, we can't rename directly because we need the application to handle events
                    m_NewProviderName = value;
                }
                else
                {
                    // If new, just do it 
                    m_ProviderName = value;
                }
            }
        }
        public string Description
        {
            get { return m_Description; }
            internal set { m_Description = value; }
        }

        /// <summary>
        /// HostNames and Ports return HostPortSet's combined text for all entries, while HostName
        /// and Port below expose only the first entry.
        /// </summary>
        public string HostNames
        {
            get { return m_HostsAndPorts.Hosts; }
        }
        public string Ports
        {
            get { return m_HostsAndPorts.Ports; }
        }
        public string HostName
        {
            get
            {
                // An empty host list yields "" rather than null or an exception.
                return m_HostsAndPorts.Items.Count > 0 ? m_HostsAndPorts.Items[0].Host : "";
            }
        }
        public string Port
        {
            get
            {
                return m_HostsAndPorts.Items.Count > 0 ? m_HostsAndPorts.Items[0].Port.ToString(CultureInfo.InvariantCulture) : "";
            }
        }
        public string Userid
        {
            // Under IWA both Userid and Password read as null even when values are stored. The
            // stored values come back if AuthType changes.
            get { return AuthType == eAuthType.IWA ? null : m_Userid; }
            internal set { m_Userid = value; }
        }
        public string Password
        {
            get { return AuthType == eAuthType.IWA ? null : m_Password; }
            internal set { m_Password = value; }
        }
        public string UserName
        {
            get { return m_UserName; }
            internal set { m_UserName = value; }
        }
        public string Parm
        {
            get { return m_Parm; }
            internal set { m_Parm = value; }
        }
        public string ApplicationName {
            get;
            set;
        }
        public object Connection
        {
            get
            {
                // With ConnectOnDemand set, reading Connection while disconnected calls Connect
                // first. Without it, the getter simply returns m_Connection, which is null until a
                // connect succeeds.
                if (ConnectOnDemand && m_Connection == null)
                {
                    Connect();
                }
                return m_Connection;
            }
        }
        public bool IsConnected
        {
            get { return m_Connection != null; }
        }
        public eAuthType AuthType
        {
            get { return m_AuthType; }
            internal set { m_AuthType = value; }
        }
        public string DefaultServer
        {
            get { return m_DefaultServer; }
            set { m_DefaultServer = value; }
        }
        public bool SaveLogin
        {
            get { return m_SaveLogin; }
            internal set { m_SaveLogin = value; }
        }

        public eSecurityPackage SecurityPackage
        {
            get
            {
                return m_SecurityPackage;
            }
            internal set
            {
                m_SecurityPackage = value;
            }
        }
        public string SecurityPackageList
        {
            get
            {
                return m_SecurityPackageList;
            }
            internal set
            {
                m_SecurityPackageList = value;
            }
        }
        public string ServicePrincipalName
        {
            get
            {
                return m_ServicePrincipalName;
            }
            internal set
            {
                m_ServicePrincipalName = value;
            }
        }

        /// <summary>
        /// Defaults for providers without tracing or status support: setting Trace is ignored and
        /// ServerStatus returns an empty ProviderStatus element.
        /// </summary>
        public virtual eTraceCmd Trace { get { return eTraceCmd.None; } set { } }
        public virtual string TraceData { get { return null; } }
        public virtual string ServerStatus { get { return "<ProviderStatus/>"; } }
        public virtual string DisplayName { get { return null; } }

        internal bool WasRenamed
        {
            get
            {
                // True from the time a rename is staged until FinalizeRename commits it.
                return m_NewProviderName != null;
            }
        }
        #endregion

        #region Public events
        // Events for the Repository Root to know what is going on with connections
        internal event EventHandler<ProviderEventArgs> ProviderConnected
        {
            add
            {
                m_ProviderConnected += value;
            }
            remove
            {
                m_ProviderConnected -= value;
            }
        }
        internal event EventHandler<ProviderEventArgs> ProviderConnectFailed
        {
            add
            {
                m_ProviderConnectFailed += value;
            }
            remove
            {
                m_ProviderConnectFailed -= value;
            }
        }
        internal event CredentialsDelegate CredentialsNeeded
        {
            add { m_CredentialsNeeded += value; }
            remove { m_CredentialsNeeded -= value; }
        }
        #endregion

        #region Internal methods
        internal void FinalizeRename()
        {
            // Calling this without a staged rename throws InvalidOperationException. Afterwards
            // the staged name is cleared, so WasRenamed returns false again.
            if (m_NewProviderName == null)
            {
                throw new System.InvalidOperationException();
            }
            m_ProviderName = m_NewProviderName;
            m_NewProviderName = null;
        }
        #endregion
    }
}
