/*
 * Looks up web application entries on the metadata server and turns the matching software
 * components into dictionaries of name, version and URL. The same file also traces metadata calls,
 * carries provider, credential and login event data, and manages authentication. OMSTrace records
 * each metadata call as an XML fragment and later wraps all of them in one document that names the
 * provider's session. AuthenticationManager works through the provider it is given. GetSTSToken
 * first gets a one-time password from GetOTP, then sends that user and password pair to the
 * security token service, and caches the AuthToken parsed from the reply until it is close to
 * expiry. Logins are read from the provider's own credentials or from the server, completed
 * through the LoginRequired event, and written back or deleted through the provider.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml;
using log4net;
using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Security.Tokens;
using GARRETRA.EC.Directory.WebServices;
using GARRETRA.EC.Directory.WebServices.GARRETRATrust;
using GARRETRA.EC.Utilities;
using GARRETRACombridge;


namespace GARRETRA.EC.Directory.Metadata
{
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        /// <summary>
        /// Retrieve a list of web application directives
        /// </summary>
        /// <param name="serviceComponentName"></param>
        /// <returns></returns>
        public ReadOnlyCollection<Dictionary<string, string>> WebApplicationInformation(string serviceComponentName)
        {
            // One dictionary is added per software component found. The list is handed back
            // read-only on every return path, including the empty ones.
            var results = new List<Dictionary<string, string>>();
            try
            {
                // The XMLSelect part keeps objects whose Name contains the caller's text. The
                // Templates part lists, for each object type, the attributes and associations the
                // code below reads: Trees and SoftwareComponents for the main path, and the
                // DeployedComponents to SourceConnections chain for UrlFromSoftwareComponent. The
                // name is spliced into the search text as given.
                string templates = 
                @"<XMLSelect search=""@Name contains '" + serviceComponentName + @"'""/>" + 
                @"<Templates>" +
                    @"<ServiceComponent Name="""" PublicType="""" UsageVersion=""""> " +
                    @" <PropertySets/> <Trees/>" +
                    @"</ServiceComponent>" +
                    @"<PropertySet Name="""" PropertySetName=""""> <SetProperties/></PropertySet>" +
                    @"<Property Name="""" PropertyName="""" Delimiter="""" DefaultValue="""" UseValueOnly=""""/>" +
                    @"<DeployedComponent Name="""" PublicType="""" UsageVersion=""""> <SourceConnections/></DeployedComponent>" +
                    @"<TCPIPConnection Name="""" HostName="""" Port="""" ApplicationProtocol="""" CommunicationProtocol="""" Service=""""> " +
                    @" <Domain/>" + 
                    @"	<Properties/>" + 
                    @"</TCPIPConnection>" +
                    @"<AuthenticationDomain Name="""" PublicType="""" UsageVersion=""""/>" +
                    @"<Property Name="""" PropertyName="""" Delimiter="""" DefaultValue="""" UseValueOnly=""""/>" +
                    @"<Property Name="""" PropertyName="""" Delimiter="""" DefaultValue="""" UseValueOnly=""""/>" +
                    @"<SoftwareComponent Name="""" Desc="""" PublicType="""" UsageVersion="""" SoftwareVersion="""" SpecVersion="""" >" + 
                    @"	<SoftwareTrees/>" + 
                    @"	<Properties/>" + 
                    @"	<PropertySets/>" + 
                    @"	<PropertyGroups/>" + 
                    @"	<DeployedComponents/>"+
                    @"</SoftwareComponent>"+
                    @"<PropertyGroup Name="""">" + 
                    @"	<GroupedProperties/>" + 
                    @"</PropertyGroup>" +
                    @"<PropertySet Name="""">" +
                    @"	<SetProperties/>" +
                    @"</PropertySet>" +
                    @"<Tree Name="""">" +
                    @"	<SoftwareComponents/>" +
                    @"	<Members/>" +
                    @"</Tree>" +
                @"</Templates>";

                // The first search runs against ServiceComponent objects. Their Trees association
                // leads to the software components that become the result rows.
                Collection<OMSObject> objects = ((IOMSObject)this).GetObjects("ServiceComponent", templates);

                // The fallback applies only to this one name, and only when no service component
                // matched it. In that case the search is repeated against SoftwareComponent
                // objects, using the spaced display name with the same templates.
                if (serviceComponentName == "VisualAnalyticsTransportService" && objects.Count < 1)
                {
                    templates = @"<XMLSelect search=""@Name contains 'Visual Analytics Transport Service'""/>" + 
                        @"<Templates>" +
                            @"<ServiceComponent Name="""" PublicType="""" UsageVersion=""""> " +
                            @" <PropertySets/> <Trees/>" +
                            @"</ServiceComponent>" +
                            @"<PropertySet Name="""" PropertySetName=""""> <SetProperties/></PropertySet>" +
                            @"<Property Name="""" PropertyName="""" Delimiter="""" DefaultValue="""" UseValueOnly=""""/>" +
                            @"<DeployedComponent Name="""" PublicType="""" UsageVersion=""""> <SourceConnections/></DeployedComponent>" +
                            @"<TCPIPConnection Name="""" HostName="""" Port="""" ApplicationProtocol="""" CommunicationProtocol="""" Service=""""> " +
                            @" <Domain/>" + 
                            @"	<Properties/>" + 
                            @"</TCPIPConnection>" +
                            @"<AuthenticationDomain Name="""" PublicType="""" UsageVersion=""""/>" +
                            @"<Property Name="""" PropertyName="""" Delimiter="""" DefaultValue="""" UseValueOnly=""""/>" +
                            @"<Property Name="""" PropertyName="""" Delimiter="""" DefaultValue="""" UseValueOnly=""""/>" +
                            @"<SoftwareComponent Name="""" Desc="""" PublicType="""" UsageVersion="""" SoftwareVersion="""" SpecVersion="""" >" + 
                            @"	<SoftwareTrees/>" + 
                            @"	<Properties/>" + 
                            @"	<PropertySets/>" + 
                            @"	<PropertyGroups/>" + 
                            @"	<DeployedComponents/>"+
                            @"</SoftwareComponent>"+
                            @"<PropertyGroup Name="""">" + 
                            @"	<GroupedProperties/>" + 
                            @"</PropertyGroup>" +
                            @"<PropertySet Name="""">" +
                            @"	<SetProperties/>" +
                            @"</PropertySet>" +
                            @"<Tree Name="""">" +
                            @"	<SoftwareComponents/>" +
                            @"	<Members/>" +
                            @"</Tree>" +
                        @"</Templates>";
                    
                    // Only data[0] is used, so if two software components match, the result holds
                    // a single dictionary.
                    Collection<OMSObject> data = ((IOMSObject)this).GetObjects("SoftwareComponent", templates);
                    // When neither search finds anything, the method returns an empty list rather
                    // than throwing.
                    if (data.Count < 1)
                    {
                        return results.AsReadOnly();
                    }

                    OMSObject component = data[0];
                    // Each dictionary always gets the same six keys: Name, ProductName,
                    // Description (read from the Desc attribute), SoftwareVersion, SpecVersion and
                    // URL. A missing attribute becomes an empty string, so callers can index these
                    // keys without a ContainsKey check.
                    Dictionary<string, string> dictionary = new Dictionary<string, string>();
                    dictionary.Add("Name", component.Attributes.ContainsKey("Name") ? component.Attributes["Name"] : "");
                    dictionary.Add("ProductName", component.Attributes.ContainsKey("ProductName") ? component.Attributes["ProductName"] : "");
                    dictionary.Add("Description", component.Attributes.ContainsKey("Desc") ? component.Attributes["Desc"] : "");
                    dictionary.Add("SoftwareVersion", component.Attributes.ContainsKey("SoftwareVersion") ? component.Attributes["SoftwareVersion"] : "");
                    dictionary.Add("SpecVersion", component.Attributes.ContainsKey("SpecVersion") ? component.Attributes["SpecVersion"] : "");
                    dictionary.Add("URL", UrlFromSoftwareComponent(component));
                    results.Add(dictionary);
                    return results.AsReadOnly();
                }

                // This covers every other name with no matching service component, and also the
                // transport name when the fallback branch was not taken.
                if (objects.Count < 1)
                {
                    return results.AsReadOnly();
                }

                foreach (OMSObject obj in objects)
                {
                    // Service components without a Trees association add nothing to the result.
                    if (!obj.Associations.ContainsKey("Trees"))
                    {
                        continue;
                    }
                    // Only the first tree is read. An empty tree list, or a tree without
                    // SoftwareComponents, throws here, and the catch below turns that into a
                    // MetadataException.
                    Collection<OMSObject> trees = obj.Associations["Trees"].Objects[0].Associations["SoftwareComponents"].Objects;
                    foreach (OMSObject tree in trees)
                    {
                        // These rows have the same six keys as the fallback row, one for each
                        // software component under the first tree.
                        Dictionary<string, string> dictionary = new Dictionary<string, string>();
                        dictionary.Add("Name", tree.Attributes.ContainsKey("Name") ? tree.Attributes["Name"] : "");
                        dictionary.Add("ProductName", tree.Attributes.ContainsKey("ProductName") ? tree.Attributes["ProductName"] : "");
                        dictionary.Add("Description", tree.Attributes.ContainsKey("Desc") ? tree.Attributes["Desc"] : "");
                        dictionary.Add("SoftwareVersion", tree.Attributes.ContainsKey("SoftwareVersion") ? tree.Attributes["SoftwareVersion"] : "");
                        dictionary.Add("SpecVersion", tree.Attributes.ContainsKey("SpecVersion") ? tree.Attributes["SpecVersion"] : "");
                        dictionary.Add("URL", UrlFromSoftwareComponent(tree));
                        results.Add(dictionary);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure inside the try is rethrown with the XMLParse code, with the
                // original exception kept as the inner exception. This includes server query
                // errors and URL building errors, not only parse errors.
                throw new MetadataException(eErrorCode.XMLParse, "Error parsing BI Web Application Directives", ex);
            }
            return results.AsReadOnly();
        }

        private string UrlFromSoftwareComponent(OMSObject softwareComponent)
        {
            string protocol = softwareComponent.GetAttributeFromPath("DeployedComponents/Registered GARRETRA Application/SourceConnections/Connection URI/CommunicationProtocol");
            string host = softwareComponent.GetAttributeFromPath("DeployedComponents/Registered GARRETRA Application/SourceConnections/Connection URI/HostName");
            string port = softwareComponent.GetAttributeFromPath("DeployedComponents/Registered GARRETRA Application/SourceConnections/Connection URI/Port");
            string service = softwareComponent.GetAttributeFromPath("DeployedComponents/Registered GARRETRA Application/SourceConnections/Connection URI/Service");
            // One leading slash is removed so it does not double the slash in the format string. A
            // service of "//x" still yields "h1:8080//x".
            if (service.StartsWith("/", StringComparison.Ordinal))
            {
                service = service.Substring(1);
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/{3}", protocol, host, port, service);
        }

        /// <summary>
        /// The logger is named after the declaring type found through reflection, so the same line
        /// serves each class that holds it in this file.
        /// </summary>
        static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps each web application kind to the name searched for on the server. BITransport maps
        /// to the name that triggers the software component fallback in WebApplicationInformation.
        /// </summary>
        static Dictionary<eWebApplication, string> s_DirectiveNames = new Dictionary<eWebApplication, string>
        {
            { eWebApplication.BIDashboard, "DisplayDashboard" },
            { eWebApplication.BIDashboardEmbeddedRuntime, "DashboardEmbeddedRuntime"  },
            { eWebApplication.BIDashboardIndicator, "DisplayIndicator" },
            { eWebApplication.LogonManager, "LogonManager" },
            { eWebApplication.WebReportStudio, "EG_AMO_Access" },
            { eWebApplication.StoredProcessWebApp, "STPRun" },
            { eWebApplication.StMReportService, "SPM_ReportService" },
            { eWebApplication.BITransport,      "VisualAnalyticsTransportService"}, 
            { eWebApplication.VAViewerLogon, "VisualAnalyticsViewerLogon"}
        };

        /// <summary>
        /// Holds one identity's access entry. The display name falls back to the name when null or
        /// empty, and access starts as an empty string.
        /// </summary>
        struct AccessInfo
        {
            public string m_Name;
            public string m_DisplayName;
            public string m_IdentityType;
            public string m_Access;

            public AccessInfo(string name, string displayName, string idType)
            {
                m_Name = name;
                // For example, ("u1", "", "Person") stores "u1" as both name and display name.
                m_DisplayName = string.IsNullOrEmpty(displayName) ? name : displayName;
                m_IdentityType = idType;
                m_Access = "";
            }
        }

        enum eConnectionState { None, Connected, Restore, Disposing }

        /// <summary>
        /// Every value here has exactly one entry in s_DirectiveNames.
        /// </summary>
        public enum eWebApplication
        {
            WebReportStudio,
            BIDashboard,
            BIDashboardEmbeddedRuntime,
            BIDashboardIndicator,
            LogonManager,
            StoredProcessWebApp,
            StMReportService,
            BITransport,
            VAViewerLogon
        }
    }

    /// <summary>
    /// Bundles one action's identifying fields.
    /// </summary>
    internal struct ActionInfo
    {
        public string Name;
        public string ID;
        public string Desc;
        public string Category;
        public string SoftwareComponent;

        /// <summary>
        /// The parameter order differs from the field order: softwareComponent comes third and desc
        /// fourth, so positional callers must follow this signature.
        /// </summary>
        public ActionInfo(string name, string id, string softwareComponent, string desc, string category)
        {
            Name = name;
            ID = id;
            SoftwareComponent = softwareComponent;
            Desc = desc;
            Category = category;
        }
    }

    /// <summary>
    /// Metadata trace
    /// </summary>
    /// <remarks>
    /// This class organizes, presents, and traces metadata API calls.
    /// </remarks>
    public class OMSTrace
    {
        static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The provider is read when Results is built, so the Session element shows its host, port
        /// and user id at that moment, not at recording time.
        /// </summary>
        Provider m_Provider;
        /// <summary>
        /// Holds one fragment per recorded call, in call order, until Clear is called.
        /// </summary>
        List<StringBuilder> m_Data = new List<StringBuilder>();

        public OMSTrace(Provider provider)
        {
            m_Provider = provider;
        }

        /// <summary>
        /// Builds one fragment for a GetMetadataObjects call. Options and Output appear only when
        /// non-null and non-empty, while Exception appears whenever the message is non-null, even
        /// when it is empty. Values are inserted without escaping, so they become raw markup in
        /// Results.
        /// </summary>
        public void GetMetadataObjects(string objectClass, string options, string output, string exMessage)
        {
            StringBuilder entry = new StringBuilder();
            entry.Append("<GetMetadataObjects>\r\n");
            entry.AppendFormat("<ObjectClass>{0}</ObjectClass>\r\n", objectClass);
            if (options != null && options.Length > 0)
                entry.AppendFormat("<Options>{0}\r\n</Options>\r\n", options);
            if (output != null && output.Length > 0)
                entry.AppendFormat("<Output>{0}\r\n</Output>\r\n", output);
            if (exMessage != null)
                entry.AppendFormat("<Exception>{0}\r\n</Exception>\r\n", exMessage);
            entry.Append("</GetMetadataObjects>\r\n");
            // Each fragment is both kept for Results and logged at debug level right away.
            m_Data.Add(entry);
            s_Logger.Debug(entry.ToString());
        }

        /// <summary>
        /// Same shape as GetMetadataObjects, but the element is named after methodName and Input is
        /// always written. A null input gives an empty Input element, because AppendFormat formats
        /// null as an empty string.
        /// </summary>
        public void MetadataCall(string methodName, string input, string options, string output, string exMessage)
        {
            StringBuilder entry = new StringBuilder();
            entry.AppendFormat("<{0}>\r\n", methodName);
            entry.AppendFormat("<Input>{0}\r\n</Input>\r\n", input);
            if (options != null && options.Length > 0)
                entry.AppendFormat("<Options>{0}\r\n</Options>\r\n", options);
            if (output != null && output.Length > 0)
                entry.AppendFormat("<Output>{0}\r\n</Output>\r\n", output);
            if (exMessage != null)
                entry.AppendFormat("<Exception>{0}\r\n</Exception>\r\n", exMessage);
            entry.AppendFormat("</{0}>\r\n", methodName);
            m_Data.Add(entry);
            s_Logger.Debug(entry.ToString());
        }

        /// <summary>
        /// Removes only the recorded fragments. The Session attributes are unaffected because they
        /// come from the provider.
        /// </summary>
        public void Clear()
        {
            m_Data.Clear();
        }

        /// <summary>
        /// Rebuilds the whole document on each read: a TraceData root, a Session element, then
        /// every fragment written raw in recording order. Reading it does not clear the fragments.
        /// Indented formatting applies only to elements this writer creates, not to the inside of
        /// the raw fragments.
        /// </summary>
        public string Results
        {
            get
            {
                StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xml = new XmlTextWriter(writer);
                xml.Formatting = Formatting.Indented;
                // Because the target is a StringWriter, the XML declaration reports UTF-16, the
                // writer's encoding.
                xml.WriteStartDocument();
                xml.WriteStartElement("TraceData");

                xml.WriteStartElement("Session");
                xml.WriteAttributeString("HostName", m_Provider.HostName);
                xml.WriteAttributeString("Port", m_Provider.Port);
                xml.WriteAttributeString("Userid", m_Provider.Userid);
                xml.WriteEndElement();

                foreach (StringBuilder entry in m_Data)
                {
                    xml.WriteRaw(entry.ToString());
                }

                xml.WriteEndElement();
                xml.WriteEndDocument();
                return writer.ToString();
            }
        }
    }

    /// <summary>
    /// Provider event arguments
    /// </summary>
    public class ProviderEventArgs : EventArgs
    {
        public ProviderEventArgs(Provider provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// Set only by the constructor, so the event data always names the provider that raised it.
        /// </summary>
        public Provider Provider
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Extension of provider event arguments with additional properties for credentials
    /// </summary>
    public class CredentialsEventArgs : EventArgs
    {
        /// <summary>
        /// Wraps a provider rather than copying its values. The credential properties below read
        /// from and write to that provider directly.
        /// </summary>
        private Provider m_iPI;
        private bool m_fCancel;

        public CredentialsEventArgs(Provider iPI)
        {
            m_iPI = iPI;
        }

        public Provider Provider
        {
            get { return m_iPI; }
        }

        /// <summary>
        /// The runtime type of the wrapped provider, which may be a subclass of Provider.
        /// </summary>
        public Type ProviderType
        {
            get { return m_iPI.GetType(); }
        }

        public string ProviderName
        {
            get { return m_iPI.ProviderName; }
        }

        public string Userid
        {
            get { return m_iPI.Userid; }
            // Writing this sets the user id on the provider itself, so an event handler supplying
            // credentials changes the provider.
            set { m_iPI.Userid = value; }
        }

        public string Password
        {
            get { return m_iPI.Password; }
            set { m_iPI.Password = value; }
        }

        /// <summary>
        /// Cancels a credentials request event.
        /// </summary>
        public bool Cancel
        {
            // False unless a handler sets it.
            get { return m_fCancel; }
            set { m_fCancel = value; }
        }
    }

    /// <summary>
    /// Authentication manager for one-time passwords, security tokens and logins
    /// </summary>
    public class AuthenticationManager
    {
        static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <Summary>
        /// Promotion event for use during failed authentication.  Exposed to consumers for pre-request authentication.
        /// </Summary>
        public event EventHandler<LoginEventArgs> LoginRequired;

        /// <summary>
        /// Every method uses this provider. Only GetSTSToken and GetOTP check it for null.
        /// </summary>
        OMSProvider m_Provider;
        /// <summary>
        /// The cached token is reused by GetSTSToken until its remaining life falls below the
        /// threshold.
        /// </summary>
        AuthToken m_STSToken;
        /// <summary>
        /// A token with less than 10 seconds left is renewed. A TTL of 9.5 s triggers a new
        /// request, while exactly 10 s reuses the cached token.
        /// </summary>
        int c_ExpirationThreshold = 10; // in seconds

        /// <summary>
        /// Creation of the authentication manager
        /// </summary>
        /// <param name="provider"></param>
        public AuthenticationManager(OMSProvider provider)
        {
            m_Provider = provider;
        }

        /// <summary>
        /// Get the current STS token
        /// </summary>
        /// <returns></returns>
        public AuthToken GetSTSToken()
        {
            if (m_Provider == null)
                throw new MetadataException(GARRETRA.EC.Directory.Metadata.eErrorCode.NoProvider, "No OMSProvider is available");

            // The same branch handles both the first request and renewal. Only the log message
            // differs.
            if (m_STSToken == null || m_STSToken.TTL < new TimeSpan(0, 0, c_ExpirationThreshold))
            {
                if (m_STSToken == null)
                {
                    s_Logger.Info("Obtaining new STS token");
                }
                else
                {
                    s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "STS token has expired: TTL = {0} ", m_STSToken.TTL.TotalSeconds));
                }

                // Passing null requests the one-time password with an empty user id, as GetOTP
                // converts null to "".
                AuthToken otpToken = GetOTP(null);
                // The one-time user and password become the client credential for the token
                // service request, sent as a plain-text username token.
                UsernameToken trustToken = new UsernameToken(otpToken.User, otpToken.Password, PasswordOption.SendPlainText);

                GARRETRATrustService service = new GARRETRATrustService();
                service.Url = m_Provider.GetUnsecuredServiceURI("SecurityTokenService").ToString();
                service.SetClientCredential(trustToken);

                // The policy has a single assertion: the username token travels in the message
                // over the transport.
                Policy policy = new Policy();
                policy.Assertions.Add(new UsernameOverTransportAssertion());
                service.SetPolicy(policy);

                RequestSecurityTokenType request = new RequestSecurityTokenType();
                // Marks the request as a WS-Trust issue request.
                request.RequestType = "http://schemas.xmlsoap.org/ws/2005/02/trust/Issue";

                RequestSecurityTokenResponseType response = service.RequestSecurityToken(request);

                // The new token replaces the cached one. A failed request throws before this line,
                // so the previous token stays in the cache.
                m_STSToken = new AuthToken(response);
            }

            // Logged on both paths, so the log shows the remaining life of the token actually
            // returned.
            s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "Request satisfied for STS token: TTL = {0} ", m_STSToken.TTL.TotalSeconds));

            return m_STSToken;
        }

        /// <summary>
        /// Gets a fresh user and password pair from the provider's connection through GetNewID,
        /// which returns them as out parameters. A null userid is sent as an empty string.
        /// </summary>
        public AuthToken GetOTP(string userid)
        {
            if (m_Provider == null)
                throw new MetadataException(GARRETRA.EC.Directory.Metadata.eErrorCode.NoProvider, "No OMSProvider is available");

            string outUser;
            string outPass;

            ICombridgeConnection connection = m_Provider.Connection as ICombridgeConnection;
            
            connection.GetNewID(userid == null ? "" : userid, out outUser, out outPass);
            s_Logger.Info(string.Format(CultureInfo.InvariantCulture, "Request satisfied for OTP: user = {0}", outUser));
            return new AuthToken(outUser, outPass);
        }


        /// <summary>
        /// Get a login for a specified authentication domain.
        /// </summary>
        /// <param name="authDomain"></param>
        /// <returns></returns>
        public Login GetLogin(string authDomain)
        {
            // Compares domains case-insensitively, so "defaultauth" matches "DefaultAuth". The
            // shortcut applies only when the provider has a non-empty user id. It then builds the
            // login from the provider's own credentials without calling the server.
            Login login = null;
            if (authDomain.ToUpperInvariant() == m_Provider.AuthDomain.ToUpperInvariant() && !string.IsNullOrEmpty(m_Provider.Userid))
            {
                //if we match the provider login domain, then we can just use that rather than querying the server
                login = new Login(authDomain, Login.eState.Existing);
                login.Userid = m_Provider.Userid;
                login.Password = m_Provider.Password;
            }
            else
            {
                // The server lookup is keyed by the domain alone. If the returned XML is null or
                // empty, the method returns null.
                string loginXml = m_Provider.GetObject("Login", new String[]{authDomain});                 
                if (!String.IsNullOrEmpty(loginXml))
                { 
                    login = new Login(loginXml);
                }
            }
            return login;
        }

        /// <summary>
        /// Promot the user for a login for a specified login and object.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="objectType"></param>
        /// <param name="login"></param>
        /// <returns></returns>
        public Login PromptLogin(string name, string objectType, Login login)
        {
            // With no subscribers, the login is marked Canceled without a prompt. The same login
            // instance is changed in place and also returned.
            if (this.LoginRequired != null)
            {
                LoginEventArgs e = new LoginEventArgs(name, objectType);
                // The current user id pre-fills the prompt, so login must not be null.
                e.User = login.Userid;
                this.LoginRequired(this, e);
                if (e.Canceled)
                    login.Status = Login.eState.Canceled;
                else
                {
                    // On acceptance, the handler's user and password replace the login's values,
                    // and the Modified status records the change.
                    login.Userid = e.User;
                    login.Password = e.Password;
                    login.Status = Login.eState.Modified;
                }
            }
            else
                login.Status = Login.eState.Canceled;
            
            return login;
        }

        /// <summary>
        /// Putting login to the Metadata Server 
        /// </summary>
        /// <param name="login"></param>
        public void PutLogin(Login login)
        {
            // The login is sent as its own XML form.
            m_Provider.PutObject("Login", login.ToXML());
        }

        /// <summary>
        /// Deleting a login to the Metadata Server
        /// </summary>
        /// <param name="login"></param>
        public void DeleteLogin(Login login)
        {
            // Deletion is keyed only by the login's authentication domain.
            m_Provider.DeleteObject("Login", new String[]{login.AuthDomain});
        }

        /// <summary>
        /// Fetching the CustomSecurityAssertion used to secure soap headers with the securty token.
        /// </summary>
        /// <returns></returns>
        public CustomSecurityAssertion GetSecurityAssertion()
        {
            // Each call creates a new assertion bound to this manager.
            return new CustomSecurityAssertion(this);
        }
    }

    /// <summary>
    /// LoginEventArgs extends EventArgs to provide support for requesting a login from an authentication domain.
    /// </summary>
    public class LoginEventArgs : EventArgs
    {
        private string m_Name;
        private string m_Type;
        private string m_User;
        private string m_Password;

        private bool m_fCancel;

        /// <summary>
        /// Leaves Name and ObjectType null, since these have no setters.
        /// </summary>
        public LoginEventArgs()
        {
        }

        public LoginEventArgs(string name, string objectType)
        {
            m_Name = name;
            m_Type = objectType;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public string ObjectType
        {
            get { return m_Type; }
        }

        public string User
        {
            get { return m_User; }
            set { m_User = value; }
        }

        public string Password
        {
            get { return m_Password; }
            set { m_Password = value; }
        }

        /// <summary>
        /// Cancels a login request event.
        /// </summary>
        public bool Canceled
        {
            // Set by a handler to decline. PromptLogin then marks the login Canceled and ignores
            // User and Password.
            get { return m_fCancel; }
            set { m_fCancel = value; }
        }
    }

    /// <summary>
    /// Authentication token used for both OTP and STS requests.  Gets created with either a user id and 
    /// password pair (for OTP) or a RequestSecurityTokenResponse (for STS).
    /// </summary>
    public class AuthToken
    {
        string m_User;
        string m_Password;
        /// <summary>
        /// Defaults to DateTime.MaxValue, so one-time password tokens, and token service replies
        /// without a Lifetime/Expires element, never expire and never trigger renewal.
        /// </summary>
        DateTime m_Expiration = DateTime.MaxValue;

        /// <summary>
        /// Constructor used for authenticating with OTP.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="password"></param>
        public AuthToken(string user, string password)
        {
            m_User = user;
            m_Password = password;
        }

        /// <summary>
        /// Constructor used for authenticating with STS.
        /// </summary>
        /// <param name="token"></param>
        public AuthToken(RequestSecurityTokenResponseType token)
        {
            // Only the elements in the response's Any array are parsed. A field with no matching
            // element stays null.
            ParseSTSToken(token.Any);
        }

        /// <summary>
        /// The OTP user name.
        /// </summary>
        public string User
        {
            get { return m_User; }
        }

        /// <summary>
        /// The encrypted OTP password
        /// </summary>
        public string Password
        {
            get { return m_Password; }
        }

        /// <summary>
        /// The time to live for this token
        /// </summary>
        public TimeSpan TTL
        {
            // Measured against local time and negative once expired. For example, an expiry of
            // 12:00:30 read at 12:00:25 gives 5 seconds, which is below GetSTSToken's threshold
            // and causes renewal.
            get { return m_Expiration - DateTime.Now; }
        }

        /// <summary>
        /// Whether or not this token has expired
        /// </summary>
        public bool IsExpired
        {
            // The token counts as expired only strictly after the expiry instant. At the exact
            // instant, it is still valid.
            get { return DateTime.Now > m_Expiration; }
        }

        //Helper method for extracting the security token and proof token from an sts token object.
        void ParseSTSToken(XmlElement[] contents)
        {
            foreach(XmlElement element in contents)
            {
                switch(element.LocalName)
                {
                    case "RequestedSecurityToken":
                        foreach(XmlElement child in element.ChildNodes)
                        {
                            if(child.LocalName == "SecurityContextToken")
                            {
                                // The first SecurityContextToken child's text becomes the user.
                                m_User = child.InnerText;
                                // This break leaves only the inner foreach. The break after the
                                // loop ends the switch case.
                                break;
                            }
                        }
                        
                        break;
                    case "RequestedProofToken":
                        // The proof token's whole inner text becomes the password.
                        m_Password = element.InnerText;
                        break;
                    case "Lifetime":
                        foreach(XmlElement child in element.ChildNodes)
                        {
                            if(child.LocalName == "Expires")
                            {
                                // DateTime.Parse converts a time with a UTC designator to local
                                // time, which matches the DateTime.Now comparisons in TTL and
                                // IsExpired.
                                m_Expiration = DateTime.Parse(child.InnerText, CultureInfo.InvariantCulture);
                                break;
                            }
                        }
                        break;
                }
            }
        }
    }
}
