/*
 * Exposes a COM-visible scripting object that opens or creates projects, runs their elements, and
 * maps scripting properties onto the shared EGOptions settings. The constructor first reads saved
 * credentials from an XML file in the shared settings folder, then connects to the metadata
 * provider, hooks the credential prompts, logs the engine in and builds the add-in registry.
 * Credential requests from CredentialManager and ConfigurationManager are answered from static
 * lists read from that file. Servers whose credentials fail are kept in a failed list, which
 * Dispose writes back out. The static run helpers submit stored processes, submittable elements
 * and whole containers through Submitter, wrapping failures in ScriptingException with a return
 * code and a message from the embedded string resources.
 */
namespace GARRETRA.EG.Scripting
{
    using log4net.Config;
    using GARRETRA.EC.Directory;
    using GARRETRA.EC.Directory.Metadata;
    using GARRETRA.EC.Session;
    using GARRETRA.EC.Utilities.RMP;
    using GARRETRA.EG.DataAccess.Credentials;
    using GARRETRA.EG.DataAccess.Credentials.Forms;
    using GARRETRA.EG.JobManagement;
    using GARRETRA.EG.Options;
    using GARRETRA.EG.ProjectElements;
    using GARRETRA.EG.ProjectElements.Services;
    using GARRETRA.EG.ProjectElements.Utilities;
    using GARRETRA.EG.SDS;
    using GARRETRA.EG.SDS.Configuration;
    using GARRETRA.EC.Directory.Model;
    using GARRETRA.EG.Utilities;
    using GARRETRA.Shared;
    using GARRETRA.Shared.AddIns;
    using GARRETRA.Shared.AddIns.Management;
    using GARRETRA.Shared.FileSelectionDialogs.Utilities;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Reflection;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using System.Xml;
    using StyleEditor = GARRETRA.EG.Controls.StyleEditor;

    /// <summary>
    /// Registers the class for COM with a fixed ProgId and Guid; ClassInterfaceType.None means COM
    /// clients see no generated class interface and reach the object through ISASEGApplication.
    /// </summary>
    [ComVisible(true), ProgId("SASEGObjectModel.Application.6.1"), Guid("154A3D8E-F5F8-499B-854D-7ED63CE8191A"), ClassInterface(ClassInterfaceType.None)]
    public sealed class Application : ISASEGApplication, IDisposable
    {
        /// <summary>
        /// Answers the directory service's login request, which InitializeEngine subscribes to. It
        /// asks CredentialManager for user and password credentials for a GARRETRA resource named
        /// after the login target and copies them into the event args. A CredentialException
        /// cancels the login instead of letting it escape from the event.
        /// </summary>
        private void ds_LoginRequired(object sender, LoginEventArgs e)
        {
            // The resource id is the string form of the name's hash code, so the same name maps to
            // the same id within this process.
            Resource resource = new Resource(e.Name.GetHashCode().ToString(), e.Name, ResourceType.GARRETRA, false);
            try
            {
                UserPassCredentials credentials = CredentialManager.GetCredentials(resource) as UserPassCredentials;
                e.User = credentials.UserName;
                e.Password = credentials.Password;
            }
            catch (CredentialException)
            {
                e.Canceled = true;
            }
        }

        /// <summary>
        /// Explicit IDisposable runs the same cleanup as Quit; suppressing finalization keeps the
        /// finalizer from running Dispose again.
        /// </summary>
        void IDisposable.Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Switches the metadata profile and logs the engine in again with it. A null or empty name
        /// clears the active provider; an unknown name throws ArgumentOutOfRangeException before
        /// anything changes.
        /// </summary>
        [ComVisible(true)]
        public void SetActiveProfile(string profileName)
        {
            _logger.DebugFormat("SetActiveProfile: {0}", profileName);
            if (string.IsNullOrEmpty(profileName))
            {
                // Returning here, before InitializeEngine, matters because InitializeEngine reads
                // ActiveProvider.DisplayName, which would fail on the null provider just set.
                ConfigurationManager.Instance.ActiveProvider = null;
                return;
            }
            else
            {
                if (!ConfigurationManager.Instance.Providers.ContainsKey(profileName))
                {
                    throw new ArgumentOutOfRangeException("profileName", profileName, "The given profile name does not exist.");
                }
                ConfigurationManager.Instance.ActiveProvider = ConfigurationManager.Instance.Providers[profileName];
            }
            this.InitializeEngine();
            // The broker reference is refreshed after the new login so later calls use the broker
            // of the new profile.
            this._broker = Broker.Instance;
        }
        #region ISASEGApplication Members

        /// <summary>
        /// Opens a project file into the single held Project, which is created on first use and
        /// reused on later calls. Names ending in ".seg" are rejected in any letter case, because
        /// ToLower runs before the check. A non-empty password is seeded for the file before
        /// opening. The path is made absolute, a decoder is chosen for the file, and the project is
        /// opened with the job manager. The autoexec flow may then run.
        /// </summary>
        public ISASEGProject Open(string fileName, string password)
        {
            string errorString;
            if (fileName.ToLower().EndsWith(".seg"))
            {
                errorString = string.Format(GetErrorString("EG_E_INVALID_PROJECT_FILE"), fileName);
                throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_PROJECT_FILE, errorString);
            }

            if (this._prj == null)
            {
                this._prj = new Project();
            }
            // The password is seeded under a File resource keyed by the name as the caller passed
            // it, before MakeFullFileName rewrites it, so CredentialManager can answer the file's
            // password request without a prompt.
            if ((password != null) && (password.Length > 0))
            {
                PassCredentials credentials = new PassCredentials();
                credentials.Password = password;
                CredentialManager.SeedCredentials(new Resource(fileName, fileName, ResourceType.File, true), credentials);
            }

            // Invalid path syntax surfaces here as a ScriptingException with the bad-filename code
            // instead of a raw IO exception.
            fileName = MakeFullFileName(fileName);
            FileInfo fileToOpen = new FileInfo(fileName);
            DNADecoder decoder = DecoderFactory.Create(fileToOpen);
            this._prj.Open(decoder, password, this._jobManager);

            // Runs after Open so that the flow found is the one stored in the project just loaded.
            this.ProcessAutoexecFlow();

            return this._prj;
        }

        /// <summary>
        /// Runs the project's autoexec flow only when the AutoexecFlowAutomatic option is on and a
        /// project is held; a project without such a flow is left alone.
        /// </summary>
        private void ProcessAutoexecFlow()
        {
            if (EGOptions.Instance.AutoexecFlowAutomatic && (this._prj != null))
            {
                if (this._prj.GetAutoexecFlow() != null)
                {
                    _logger.InfoFormat("Found process flow named \"{0}\" and running it automatically.",
                        this._prj.GetAutoexecFlow().Name);
                    this._prj.GetAutoexecFlow().Run();
                }
            }
        }

        /// <summary>
        /// FileInfo resolves a relative name against the process's current directory. For example,
        /// "a.egp" with current directory C:\work becomes "C:\work\a.egp". Any exception from
        /// FileInfo, such as one for a null, empty or badly formed path, is rethrown as a
        /// ScriptingException that carries only the original message.
        /// </summary>
        internal static string MakeFullFileName(string fileName)
        {
            try
            {
                FileInfo projFileInfo = new FileInfo(fileName);
                fileName = projFileInfo.FullName;
            }
            catch (Exception exc)
            {
                throw new ScriptingException(SASEGReturnCodes.EG_E_BADFILENAME, exc.Message);
            }
            return fileName;
        }
        /// <summary>
        /// Replaces the held project with a fresh one; the previous project is only dropped from
        /// this reference, not closed here.
        /// </summary>
        public ISASEGProject New()
        {
            this._prj = new Project();

            return this._prj;
        }

        /// <summary>
        /// Runs the same cleanup as IDisposable.Dispose; the _disposed flag makes repeat calls do
        /// nothing more.
        /// </summary>
        public void Quit()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Version and Name come from the assembly attributes read at the end of the constructor.
        /// </summary>
        public string Version
        {
            get { return this._version; }
        }

        public string Name
        {
            get { return this._product; }
        }

        /// <summary>
        /// Null until Open or New has been called.
        /// </summary>
        public ISASEGProject Project
        {
            get { return this._prj; }
        }

        /// <summary>
        /// This property and the option properties after it read and write EGOptions.Instance
        /// rather than fields of this object, so a change is visible to everything else that reads
        /// those options.
        /// </summary>
        public bool RunAutoexecFlow
        {
            get
            {
                return EGOptions.Instance.AutoexecFlowAutomatic;
            }
            set
            {
                EGOptions.Instance.AutoexecFlowAutomatic = value;
            }
        }

        public bool GenHTML
        {
            get
            {
                return EGOptions.Instance.HtmlGenerate;
            }
            set
            {
                EGOptions.Instance.HtmlGenerate = value;
            }
        }

        public bool GenRTF
        {
            get
            {
                return EGOptions.Instance.RtfGenerate;
            }
            set
            {
                EGOptions.Instance.RtfGenerate = value;
            }
        }

        public bool GenPDF
        {
            get
            {
                return EGOptions.Instance.PdfGenerate;
            }
            set
            {
                EGOptions.Instance.PdfGenerate = value;
            }
        }

        /// <summary>
        /// The listing flag is stored in the ShowOutput option.
        /// </summary>
        public bool GenListing
        {
            get
            {
                return EGOptions.Instance.ShowOutput;
            }
            set
            {
                EGOptions.Instance.ShowOutput = value;
            }
        }

        public bool GenGarretraReport
        {
            get
            {
                return EGOptions.Instance.GarretraReportGenerate;
            }
            set
            {
                EGOptions.Instance.GarretraReportGenerate = value;
            }
        }

        /// <summary>
        /// The getter turns the graph device enum into its scripting name, and the setter turns the
        /// name back into the enum. The EMF device is the one case whose scripting name differs
        /// from its enum member name.
        /// </summary>
        public string GraphImageFormat
        {
            get
            {
                // A device value not listed in the switch comes back as an empty string.
                string format = string.Empty;
                switch (EGOptions.Instance.GraphDevice)
                {
                    case GarretraGraphDevice.ACTIVEX:
                        format = "ACTIVEX";
                        break;
                    case GarretraGraphDevice.JAVA:
                        format = "JAVA";
                        break;
                    case GarretraGraphDevice.JPEG:
                        format = "JPEG";
                        break;
                    case GarretraGraphDevice.GIF:
                        format = "GIF";
                        break;
                    case GarretraGraphDevice.ACTIVEX_IMAGE:
                        format = "ACTIVEXIMAGE";
                        break;
                    case GarretraGraphDevice.JAVA_IMAGE:
                        format = "JAVAIMAGE";
                        break;
                    case GarretraGraphDevice.GARRETRA_EMF:
                        format = "SASEMF";
                        break;
                    case GarretraGraphDevice.PNG:
                        format = "PNG";
                        break;
                }
                return format;
            }
            set
            {
                // Matching ignores letter case because the value is upper-cased first, so "png"
                // selects PNG. A null value fails at ToUpper before the switch. Any unlisted name
                // throws the invalid-graph-format ScriptingException, with the value placed in the
                // resource message.
                switch (value.ToUpper())
                {
                    case "ACTIVEX":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.ACTIVEX;
                        break;
                    case "JAVA":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.JAVA;
                        break;
                    case "JPEG":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.JPEG;
                        break;
                    case "GIF":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.GIF;
                        break;
                    case "ACTIVEXIMAGE":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.ACTIVEX_IMAGE;
                        break;
                    case "JAVAIMAGE":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.JAVA_IMAGE;
                        break;
                    case "SASEMF":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.GARRETRA_EMF;
                        break;
                    case "PNG":
                        EGOptions.Instance.GraphDevice = GarretraGraphDevice.PNG;
                        break;
                    default:
                        string errorString = string.Format(GetErrorString("EG_E_INVALID_GRAPH_IMAGE_FORMAT"), value);
                        throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_GRAPH_IMAGE_FORMAT, errorString);
                }
            }
        }

        /// <summary>
        /// Stored as given with no lookup, unlike HTMLODSStyle and GarretraReportStyle, which check
        /// the name against the known styles.
        /// </summary>
        public string PDFODSStyle
        {
            get
            {
                return EGOptions.Instance.PdfStyle;
            }
            set
            {
                EGOptions.Instance.PdfStyle = value;
            }
        }

        public string RTFODSStyle
        {
            get
            {
                return EGOptions.Instance.RtfStyle;
            }
            set
            {
                EGOptions.Instance.RtfStyle = value;
            }
        }

        public string HTMLODSStyle
        {
            get
            {
                return EGOptions.Instance.HtmlStyleName;
            }
            // Resolves the name to a known style and stores its own name, category and location.
            // Any exception, from the lookup or from reading the result, becomes an invalid-style
            // ScriptingException with the original as the inner exception.
            set
            {
                try
                {
                    StyleEditor.StyleInfo styleInfo = GetStyleInfo(value);
                    EGOptions.Instance.HtmlStyleName = styleInfo.Name;
                    EGOptions.Instance.HtmlStyleCategory = styleInfo.Category.ToString();
                    // The URL is cleared before the type check so that the path of an earlier
                    // file-based style does not stay set for a built-in one.
                    EGOptions.Instance.HtmlStyleUrl = string.Empty;
                    if (styleInfo is StyleEditor.FileAssociatedStyle)
                    {
                        EGOptions.Instance.HtmlStyleUrl = ((StyleEditor.FileAssociatedStyle)styleInfo).Path;
                    }
                }
                catch (Exception err)
                {
                    string errorString = string.Format(GetErrorString("EG_E_INVALID_STYLE"), value);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, errorString, err);
                }
            }
        }

        public string GarretraReportStyle
        {
            get
            {
                return EGOptions.Instance.GarretraReportStyleName;
            }
            // Same resolution as HTMLODSStyle, but the results go to the report style options.
            set
            {
                try
                {
                    StyleEditor.StyleInfo styleInfo = GetStyleInfo(value);
                    EGOptions.Instance.GarretraReportStyleName = styleInfo.Name;
                    EGOptions.Instance.GarretraReportStyleCategory = styleInfo.Category.ToString();
                    EGOptions.Instance.GarretraReportStyleUrl = string.Empty;
                    if (styleInfo is StyleEditor.FileAssociatedStyle)
                    {
                        EGOptions.Instance.GarretraReportStyleUrl = ((StyleEditor.FileAssociatedStyle)styleInfo).Path;
                    }
                }
                catch (Exception err)
                {
                    string errorString = string.Format(GetErrorString("EG_E_INVALID_STYLE"), value);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_STYLE, errorString, err);
                }
            }
        }

        public string TaskDefaultFootnote
        {
            get
            {
                return EGOptions.Instance.TaskDefaultFootnote;
            }
            set
            {
                EGOptions.Instance.TaskDefaultFootnote = value;
            }
        }

        public bool TaskUseProcSQLForSort
        {
            get
            {
                return EGOptions.Instance.TaskSortUseProcSQL;
            }
            set
            {
                EGOptions.Instance.TaskSortUseProcSQL = value;
            }
        }

        public bool TaskCustomCodeBefore
        {
            get
            {
                return EGOptions.Instance.InsertGARRETRACodeBeforeTask;
            }
            set
            {
                EGOptions.Instance.InsertGARRETRACodeBeforeTask = value;
            }
        }

        public bool TaskCustomCodeAfter
        {
            get
            {
                return EGOptions.Instance.InsertGARRETRACodeAfterTask;
            }
            set
            {
                EGOptions.Instance.InsertGARRETRACodeAfterTask = value;
            }
        }

        public bool CodeCustomCodeBefore
        {
            get
            {
                return EGOptions.Instance.InsertGARRETRACodeBeforeCode;
            }
            set
            {
                EGOptions.Instance.InsertGARRETRACodeBeforeCode = value;
            }
        }

        public bool CodeCustomCodeAfter
        {
            get
            {
                return EGOptions.Instance.InsertGARRETRACodeAfterCode;
            }
            set
            {
                EGOptions.Instance.InsertGARRETRACodeAfterCode = value;
            }
        }

        /// <summary>
        /// Backed by an instance field that starts true. PromptUserForCredentials and
        /// PromptUserForDatasetCredentials read it to decide whether to show a dialog.
        /// </summary>
        public bool PromptForCredentials
        {
            get
            {
                return this._bPromptForCredentials;
            }
            set
            {
                this._bPromptForCredentials = value;
            }
        }

        public string QueryOutputTableType
        {
            get
            {
                // Like GraphImageFormat, an enum value outside the three cases reads as an empty
                // string.
                string outputType = string.Empty;
                switch (EGOptions.Instance.QueryOutputType)
                {
                    case QueryOutputResultSet.TABLE:
                        outputType = "TABLE";
                        break;
                    case QueryOutputResultSet.REPORT:
                        outputType = "REPORT";
                        break;
                    case QueryOutputResultSet.VIEW:
                        outputType = "VIEW";
                        break;
                }
                return outputType;
            }
            set
            {
                // Case-insensitive: "view" selects VIEW. Any other name throws the
                // invalid-output-table-type ScriptingException.
                switch (value.ToUpper())
                {
                    case "TABLE":
                        EGOptions.Instance.QueryOutputType = QueryOutputResultSet.TABLE;
                        break;
                    case "VIEW":
                        EGOptions.Instance.QueryOutputType = QueryOutputResultSet.VIEW;
                        break;
                    case "REPORT":
                        EGOptions.Instance.QueryOutputType = QueryOutputResultSet.REPORT;
                        break;
                    default:
                        string errorString = string.Format(GetErrorString("EG_E_INVALID_OUTPUT_TABLE_TYPE"), value);
                        throw new ScriptingException(SASEGReturnCodes.EG_E_INVALID_OUTPUT_TABLE_TYPE, errorString);
                }
            }
        }

        /// <summary>
        /// Creates the logger first, so logging calls have a logger object even if configuration
        /// fails. It then loads logging settings from logging.config in the application data folder
        /// and watches that file for changes. Next it applies the app config environment section.
        /// Last it hooks workspace server initialization for every JobManager.
        /// </summary>
        static Application()
        {
            _logger = log4net.LogManager.GetLogger(typeof(Application));

            try
            {
                FileInfo configFile = new FileInfo(
                    Path.Combine(GARRETRA.Shared.SharedEnvironment.ApplicationDataFolder,
                        "logging.config"));
                XmlConfigurator.ConfigureAndWatch(configFile);

                EnvironmentConfigSection.ProcessAppConfigEnvironmentSection(_logger);

                // The handler is static and subscribed once per process here, not per Application
                // instance.
                JobManager.WorkspaceServerInitializing +=
                    new EventHandler<WorkspaceServerInitializationEventArgs>(
                    JobManagerWorkspaceServerInitializing);
            }
            catch
            {
                // No big deal, maybe the file isn't there
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Passed to Project.Open as the job manager for the opened project.
        /// </summary>
        private JobManager _jobManager;
        /// <summary>
        /// Set from Broker.Instance after each engine login, in InitializeBroker and
        /// SetActiveProfile.
        /// </summary>
        private Broker _broker;
        /// <summary>
        /// Add-in registry built in the constructor and also handed to ProjectCollection.AddInReg.
        /// </summary>
        private AddInRegistry _taskReg;
        private string _version;
        private string _product;
        private Project _prj;
        private bool _disposed;
        private bool _bPromptForCredentials = true;

        /// <summary>
        /// Backs GetErrorString; keys such as "EG_E_RUNFAILED" are looked up in the embedded
        /// Strings resources of this assembly.
        /// </summary>
        private static ResourceManager _resStrings = new ResourceManager("GARRETRA.EG.Scripting.Strings", Assembly.GetExecutingAssembly());
        /// <summary>
        /// Saved credentials file, read once by the constructor into CredentialsList.
        /// </summary>
        private string m_CredentialsFile = Path.Combine(SharedEnvironment.SharedSettingsFolder, "credentials.xml");
        /// <summary>
        /// Failed credentials file; read into CredentialsFailedList when the saved file loads, and
        /// rewritten from that list by Dispose.
        /// </summary>
        private string m_CredentialsFailedFile = Path.Combine(SharedEnvironment.SharedSettingsFolder, "credentials.failed.xml");
        /// <summary>
        /// Overwritten by the FileVersion attribute each time a credentials file is read, and
        /// written back into the failed file.
        /// </summary>
        private string m_CredentialsFileVersion = "6.1";
        /// <summary>
        /// These three hold the server, user and password last supplied from the credentials file
        /// by gotCredentials. CheckConnection and alreadyCheckedCredentials copy them into the
        /// failed list.
        /// </summary>
        private static string m_cServer = "";
        private static string m_cUserName = "";
        private static string m_cPassword = "";
        /// <summary>
        /// True while credentials are being supplied from the file. Cleared when a dialog is shown
        /// or when no file entry matches, and checked by PromptUserForCredentials when prompting is
        /// off.
        /// </summary>
        private bool m_UsingFileCredentials = false;
        /// <summary>
        /// These lists are static, so every Application in the process shares them, and entries
        /// read by an earlier instance remain when a later one appends more.
        /// </summary>
        private static ArrayList CredentialsList = new ArrayList();
        private static ArrayList CredentialsFailedList = new ArrayList();
        /// <summary>
        /// A server name found here makes alreadyCheckedCredentials treat that server as already
        /// tried and failed.
        /// </summary>
        private static ArrayList CredentialsChecked = new ArrayList();

        private ProfileList m_Profiles = new ProfileList();
        /// <summary>
        /// Returns the same ProfileList object on every call.
        /// </summary>
        public ISASEGProfiles Profiles()
        {
            return this.m_Profiles;
        }

        // A class for the credentials file contents
        private class CredentialsListItem
        {
            /// <summary>
            /// Filled from the name, userid and password attributes of a server element; the
            /// password is held already decoded.
            /// </summary>
            public string ServerName;
            public string UserName;
            public string Password;

            /// <summary>
            /// Empty strings rather than nulls, so the defaults compare with == without null
            /// checks.
            /// </summary>
            public CredentialsListItem()
            {
                ServerName = "";
                UserName = "";
                Password = "";
            }

            public CredentialsListItem(string sn)
            {
                ServerName = sn;
                UserName = "";
                Password = "";
            }

            public CredentialsListItem(string sn, string un, string pw)
            {
                ServerName = sn;
                UserName = un;
                Password = pw;
            }
        }

        /// <summary>
        /// Result of reading or searching credentials. FILENOTFOUND also covers an empty in-memory
        /// list, and SERVERNOTFOUND means the list has entries but none for the server.
        /// </summary>
        private enum CredentialReturns
        {
            SUCCESS = 1,
            FILENOTFOUND = 2,
            SERVERNOTFOUND = 3
        };
        #endregion

        #region Ctor

        /// <summary>
        /// Starts with no command-line profile, so the configured active provider is used.
        /// </summary>
        public Application() : this(null)
        {

        }

        /// <summary>
        /// Startup order matters here. The assembly resolver is registered before anything loads,
        /// and the credential files are read before any connection so the credential handlers can
        /// answer from them. The OLAP engine assembly is loaded, folders prepared, and an optional
        /// command-line provider selected. CredentialsRequired is hooked before ConnectToProvider
        /// raises it. The broker and engine are then initialized, and the add-in registry built.
        /// Any failure in that block is logged and rethrown unchanged.
        /// </summary>
        public Application(string _cmdLineProvider)
        {
            AppDomainAssemblyResolver.RegisterAssemblyResolverEvent();
            // The saved-credentials read sits outside the try block, so an error other than a
            // missing file or directory escapes the constructor without the initialization-failed
            // log entry.
            CredentialReturns fileCredentialsStatus = this.getAvailableCredentials();
            switch (fileCredentialsStatus)
            {
                case CredentialReturns.SUCCESS:
                    this.m_UsingFileCredentials = true;
                    // The failed list is read only when the saved file was read, since failed
                    // entries are only consulted after a saved match.
                    CredentialReturns fileFailedCredentialsStatus = this.getFailedCredentials();
                    break;
                case CredentialReturns.FILENOTFOUND:
                    this.m_UsingFileCredentials = false;
                    break;
                case CredentialReturns.SERVERNOTFOUND:
                    this.m_UsingFileCredentials = false;
                    break;
            }

            try
            {
                string olapFolder = Path.Combine(SharedEnvironment.OLAPAnalyzerFolder, @"GARRETRA.OCT.OlapClientEngine.dll");
                _logger.Info(string.Format("Attempting to load {0}", olapFolder));
                // The OLAP client engine is loaded by path from the OLAP analyzer folder; if it
                // cannot be loaded, the constructor fails through the catch below.
                Assembly.LoadFrom(olapFolder);

                SharedEnvironment.InitializeFolders();

                if (!string.IsNullOrEmpty(_cmdLineProvider))
                {
                    // Set before ConnectToProvider so the connection uses the profile named on the
                    // command line.
                    MetadataHelper.SetActiveProvider(ConfigurationManager.Instance.Providers[_cmdLineProvider]);
                }

                ConfigurationManager.Instance.CredentialsRequired +=
                    new EventHandler<CredentialsRequiredEventArgs>(
                    Instance_CredentialsRequired);

                // The CredentialsRequired subscription above must already be in place here,
                // because this connection may request credentials.
                MetadataHelper.ConnectToProvider();

                // InitializeBroker logs in with ConfigurationManager.Instance.ActiveProvider, so
                // it runs only after the provider has been chosen and connected.
                this.InitializeBroker();

                string logFile;
                this._taskReg = AddInRegistry.ConstructAddInRegistry(
                            ApplicationName.EG_OBJECT_MODEL, _logger, out logFile);
                // Stored on ProjectCollection statically, and the data model options are set after
                // it, so projects created later find the same registry.
                ProjectCollection.AddInReg = this._taskReg;
                ProjectCollection.SetDataModelOptions();
            }
            catch (Exception err)
            {
                _logger.Error("Application initialization failed.", err);
                throw;
            }

            // Product and version are read only after initialization succeeds; a failed
            // constructor never reaches them.
            AssemblyAttributes attrs = new AssemblyAttributes(this.GetType());
            this._product = attrs.Product;
            this._version = attrs.Version;
        }

        /// <summary>
        /// Attaches this instance's prompt handlers to CredentialManager's events, sets the persist
        /// mode from the options, and loads the user table for PRIVATE mode. It then logs the
        /// engine in and caches the broker. Each Application constructed adds its own handlers to
        /// these events.
        /// </summary>
        private void InitializeBroker()
        {
            CredentialManager.Prompt += new PromptEventHandler(this.PromptUserForCredentials);
            CredentialManager.DataSetPrompt += new DataSetPromptEventHandler(this.PromptUserForDatasetCredentials);
            CredentialManager.DefaultPersistMode = EGOptions.Instance.CredentialPersistMode;
            if (CredentialPersistMode.PRIVATE == CredentialManager.DefaultPersistMode)
            {
                CredentialManager.LoadUserTable();
            }

            this.InitializeEngine();

            this._broker = Broker.Instance;
            
            // Applies the transfer mode option only after the broker is available.
            this.SetBrokerTransferModeFromOptions();
        }

        /// <summary>
        /// Called when the user's credentials are required.
        /// </summary>
        private void Instance_CredentialsRequired(object sender, CredentialsRequiredEventArgs e)
        {
            // Supplies credentials for a metadata connection from the saved file. The first entry
            // whose server name equals the provider name, compared case-sensitively, wins. With no
            // match, the request is cancelled and a ScriptingException asking for valid
            // credentials is thrown, so this path shows no dialog.
            if (CredentialsList.Count > 0)
            {
                foreach (CredentialsListItem cred in CredentialsList)
                {
                    if (cred.ServerName == e.ProviderName)
                    {
                        e.Userid = cred.UserName;
                        e.Password = cred.Password;
                        ((System.ComponentModel.CancelEventArgs)e).Cancel = false;
                        return;
                    }
                }
            }

            ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
            // The message names the active provider's display name, not e.ProviderName from the
            // request.
            string errorString = string.Format(GetErrorString("EG_E_VALIDCREDENTIALSREQUIRED"), ConfigurationManager.Instance.ActiveProvider.DisplayName);
            _logger.DebugFormat("Could not connect: {0}, {1}", ConfigurationManager.Instance.ActiveProvider.DisplayName, errorString);
            throw new ScriptingException(SASEGReturnCodes.EG_E_VALIDCREDENTIALSREQUIRED, errorString);
        }

        /// <summary>
        /// Connects to the active profile
        /// </summary>
        /// <exception cref="ScriptingException">If their credentials are valid
        /// but the system cannot connect because of some other reason.</exception>
        private void InitializeEngine()
        {
            // Logs the directory service in with the active provider. The service is put into
            // synchronous mode so LoginWith finishes before this method returns, and the finally
            // block puts back whatever mode it had, even on failure.
            LocalSession session = LocalSession.Instance;
            DirectoryService directoryService = session.GetService("Directory") as DirectoryService;
            AsyncObject.eMode oldMode = directoryService.Mode;
            directoryService.Mode = AsyncObject.eMode.Synchronous;

            _logger.DebugFormat("Initializing engine with metadata profile: {0}", ConfigurationManager.Instance.ActiveProvider.DisplayName);
            // Subscribed on every call, so each call from the constructor or SetActiveProfile adds
            // another ds_LoginRequired handler to the same service.
            directoryService.LoginRequired += new EventHandler<LoginEventArgs>(ds_LoginRequired);
            try
            {
                directoryService.LoginWith(ConfigurationManager.Instance.ActiveProvider);

                if (directoryService.Broker != null)
                {
                    // Tags the broker with the application name only when the login produced a
                    // broker.
                    directoryService.Broker.ApplicationName = SharedEnvironment.ApplicationName;
                }

                _logger.DebugFormat("Engine initialized: {0}", ConfigurationManager.Instance.ActiveProvider.DisplayName);
            }
            catch (Exception ex)
            {
                string errorString = string.Format(GetErrorString("EG_E_SERVERCONNECTFAILED"), ConfigurationManager.Instance.ActiveProvider.DisplayName);
                _logger.DebugFormat("Engine initialization failed. Could not connect: {0}, {1}", ConfigurationManager.Instance.ActiveProvider.DisplayName, ex);
                // The original exception goes only to the debug log; the thrown ScriptingException
                // carries the connect-failed message and no inner exception.
                throw new ScriptingException(SASEGReturnCodes.EG_E_SERVERCONNECTFAILED, errorString);
            }
            finally
            {
                directoryService.Mode = oldMode;
            }
        }

        /// <summary>
        /// When the InsertGARRETRACodeOnServerConnect option is on, supplies the configured code as
        /// the workspace server's initialization code; otherwise the event args are left untouched.
        /// </summary>
        private static void JobManagerWorkspaceServerInitializing(object sender,
            WorkspaceServerInitializationEventArgs e)
        {
            if (EGOptions.Instance.InsertGARRETRACodeOnServerConnect)
            {
                e.InitializationCode = EGOptions.Instance.OnServerConnectGARRETRACode;
            }
        }

        private void SetBrokerTransferModeFromOptions()
        {
            // Only BINARY selects binary transfer; every other option value falls back to text.
            // The setting is the static Server.TransferMode, so it applies to all servers.
            if ((EGOptions.Instance.TransferMode == FileTransferModes.BINARY))
            {
                GARRETRA.EC.Directory.Model.Server.TransferMode = GARRETRA.EC.Directory.Model.File.eAccessMode.Binary;
            }
            else
            {
                GARRETRA.EC.Directory.Model.Server.TransferMode = GARRETRA.EC.Directory.Model.File.eAccessMode.Text;
            }
        }

        #endregion

        #region Helper Methods

        [ComVisible(false)]
        internal static void RunElement(ProjectElements.StoredProcess sp)
        {
            // Runs against the current scripting project; when there is none, the call does
            // nothing.
            ProjectCollection pc = Scripting.Project.EGProject;

            if (pc != null)
            {
                // clean up the container before resubmitting it
                pc.DeleteStoredProcessChildren(sp);

                try
                {
                    // Any submit failure becomes a run-failed ScriptingException naming the
                    // element's label and the original message.
                    Submitter.Submit(sp, pc, false);
                }
                catch (Exception ex)
                {
                    string errorString = string.Format(GetErrorString("EG_E_RUNFAILED"), sp.Label, ex.Message);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_RUNFAILED, errorString, ex);
                }
            }
        }

        [ComVisible(false)]
        internal static void RunElement(ProjectElements.SubmitableElement se)
        {
            // Runs a single submittable element. An element owned by a different project is
            // skipped silently, and so is every element when no project is current.
            ProjectCollection pc = Scripting.Project.EGProject;

            if (pc != se.Project)
            {
                // Error since we can not run an element owned by another project
                return;
            }

            if (pc != null)
            {
                // Tracks whether BeginTask succeeded, so EndTask in the finally block runs only
                // for a task that was actually begun.
                bool isTaskRunning = false;
                try
                {
                    // Check that the connection exists
                    CheckConnection(se);

                    // Delay the end task so the task appears in the results/log all together.
                    se.BeginTask();
                    isTaskRunning = true;

                    // The job recipe is built only for an element with no results yet; an element
                    // that already has results is resubmitted without a new recipe.
                    if (!se.HasResults())
                    {
                        se.SetupJobRecipe(pc);
                    }
                    Submitter.Submit(se, pc, false);
                }
                catch (Exception ex)
                {
                    string errorString = string.Format(GetErrorString("EG_E_RUNFAILED"), se.Label, ex.Message);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_RUNFAILED, errorString, ex);
                }
                finally
                {
                    if (isTaskRunning)
                    {
                        try
                        {
                            // Errors from EndTask are swallowed so they cannot replace the
                            // exception that is already propagating from the try block.
                            se.EndTask();
                        }
                        catch // swallow any errors.
                        {
                        }
                    }
                }
            }
        }

        [ComVisible(false)]
        internal static void RunElement(ContainerElement containerElement)
        {
            // Runs the container's process list as one batch, using the container's label in any
            // failure message.
            IList<ProcessObject> processList = containerElement.GetProcessList();
            RunProcessList(processList, containerElement.Label);
        }

        [ComVisible(false)]
        internal static void RunElement(ProjectCollection pc)
        {
            if (pc != null)
            {
                // Each container is submitted as its own batch in ContainerList order. A failure
                // in one container throws and stops the containers after it.
                foreach (ContainerElement ce in pc.ContainerList)
                {
                    IList<ProcessObject> processList = ce.GetProcessListForItemsInContainer();
                    RunProcessList(processList, ce.Label);
                }
            }
        }

        [ComVisible(false)]
        internal static void RunProcessList(IList<ProcessObject> processList, string label)
        {            
            // An empty list returns before the current project is looked up, so nothing is
            // submitted and no task is begun.
            if(processList.Count==0)
            {
                return;
            }
            
            // Sorts the list into one batch and submits it once. Stored processes have old
            // children cleared, and submittable elements have their connection checked and their
            // task begun. Any other non-null runnable goes in as-is, and entries with a null
            // runnable are dropped.
            ProjectCollection pc = Scripting.Project.EGProject;

            // Holds only elements whose BeginTask succeeded, so the finally block ends exactly
            // those tasks.
            ArrayList tasksStarted = new ArrayList();
            IList<ProcessObject> submitList = new List<ProcessObject>();   

            if (pc != null)
            {
                try
                {
                    foreach (ProcessObject pobj in processList)
                    {
                        ProjectElements.StoredProcess sp = pobj.Runnable as ProjectElements.StoredProcess;
                        ProjectElements.SubmitableElement se = pobj.Runnable as ProjectElements.SubmitableElement;

                        if (sp != null)
                        {
                            // clean up the container before resubmitting it
                            if (sp.Project != null)
                            {
                                sp.Project.DeleteStoredProcessChildren(sp);
                            }
                            submitList.Add(pobj);
                            
                        }
                        else if (se != null)
                        {                       
                            // Check that the connection exists
                            CheckConnection(se);

                            // Delay the end task so the task appears in the results/log all together.
                            se.BeginTask();
                            tasksStarted.Add(se);

                            submitList.Add(pobj);
                        }
                        else if(pobj.Runnable != null)
                        {
                            submitList.Add(pobj);
                        }
                    }

                    // Only reached if every element passed its checks; a connection failure
                    // part-way through submits nothing, and the tasks already begun are still
                    // ended.
                    Submitter.Submit(submitList, pc, false);
                }
                catch (ScriptingException)
                {
                    // A ScriptingException, such as the connect-failed error from CheckConnection,
                    // passes through with its own code rather than being rewrapped as run-failed.
                    throw;
                }
                catch (Exception ex)
                {
                    string errorString = string.Format(GetErrorString("EG_E_RUNFAILED"), label, ex.Message);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_RUNFAILED, errorString, ex);
                }
                finally
                {
                    foreach (ProjectElements.SubmitableElement se in tasksStarted)
                    {
                        try
                        {
                            se.EndTask();
                        }
                        catch // swallow any errors.
                        {
                        }
                    }
                }
            }
        }

        [ComVisible(false)]
        private static void CheckConnection(ProjectElements.SubmitableElement se)
        {
            string server = se.Server;
            // Elements with no server name or no submit string need no workspace, so the check
            // returns at once.
            if (server == null || server.Length == 0 || !se.HasSubmitString)
            {
                // Element does not use a connection so just proceed
                return;
            }

            IWorkspace workspace = null;
            Server srv = null;
            try
            {
                // The server is looked up by name under the broker root; an SDSException while
                // getting its workspace is treated the same as having no workspace.
                srv = Broker.Instance.Root.Servers[server] as Server;
                if (srv != null)
                {
                    workspace = srv.GARRETRAWorkspace();
                }
            }
            catch (SDSException)
            {
                // Error had no connection on server.
            }

            if (workspace == null)
            {
                // Already sent credentials and failed.
                // Don't want to ask again so throw an error
                if (alreadyCheckedCredentials(server))
                {
                    string errorStringConnect = string.Format(GetErrorString("EG_E_SERVERCONNECTFAILED"), server);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_SERVERCONNECTFAILED, errorStringConnect);
                }

                // Try and prompt
                UserPassCredentials credentialObject = new UserPassCredentials();
                Resource resource = new Resource(server, server, ResourceType.GARRETRA, false);
                PromptEventArgs peArgs = new PromptEventArgs(resource, credentialObject, false);            
                // Asks CredentialManager for credentials for this server, then tries the workspace
                // again. When the name was not found under the broker, srv is null, so the retry
                // cannot produce a workspace and the method throws after the request.
                CredentialManager.GetCredentials(resource);

                try
                {
                    if (srv != null)
                    {
                        workspace = srv.GARRETRAWorkspace();
                    }
                }
                catch (SDSException)
                {
                    // Error had no connection on server.
                }

                if (workspace == null)
                {
                    // Error: can not connect so throw an error
                    CredentialsListItem cli = new CredentialsListItem(m_cServer, m_cUserName, m_cPassword);
                    CredentialsFailedList.Add(cli);
                    string errorString = string.Format(GetErrorString("EG_E_SERVERCONNECTFAILED"), server);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_SERVERCONNECTFAILED, errorString);
                }
            }
        }

        [ComVisible(false)]
        internal static void SaveAs(ProjectElements.Element element, SaveAsPath sap)
        {
            // Elements that are not IExportable are ignored without error.
            IExportable exportableElement = element as IExportable;
            if (exportableElement != null)
            {
                try
                {
                    exportableElement.Export(sap);
                }
                catch (Exception exc)
                {
                    // The failure message names the full target path and the original error, which
                    // stays attached as the inner exception.
                    string errorString = string.Format(GetErrorString("EG_E_SAVEASFAILED"), sap.fileInfo.FullName, exc.Message);
                    throw new ScriptingException(SASEGReturnCodes.EG_E_SAVEASFAILED, errorString, exc);
                }
            }
        }

        [ComVisible(false)]
        internal static bool SendToMail(ProjectElements.Element element, string profile, string password,
            object[] toList, object[] copyList, string subject, string text)
        {
            // Returns false without trying when the element is null or cannot be sent to a mail
            // recipient, true once SendToMailRecipient returns.
            bool wasSent = false;
            if (element != null && element.CanSendToMailRecipient)
            {
                StringCollection toRecipients = new StringCollection();
                // Null and empty recipients are skipped. Each array item is cast to string by the
                // foreach, so a non-string item throws InvalidCastException, and a null array
                // throws before the loop.
                foreach (string recipient in toList)
                {
                    if (recipient != null && recipient.Length > 0)
                    {
                        toRecipients.Add(recipient);
                    }
                }
                StringCollection ccRecipients = new StringCollection();
                foreach (string recipient in copyList)
                {
                    if (recipient != null && recipient.Length > 0)
                    {
                        ccRecipients.Add(recipient);
                    }
                }

                try
                {
                    element.SendToMailRecipient(
                        profile, password, toRecipients, ccRecipients,
                        subject, text, false);
                    wasSent = true;
                }
                catch (GARRETRA.Shared.MapiException exc)
                {
                    // A MapiException with error 0 is swallowed, and the method then returns
                    // false. Any nonzero error is thrown as a ScriptingException.
                    if (exc.MapiError != 0)
                    {
                        // A nonzero error not matched by the switch keeps the generic
                        // send-mail-failed code.
                        SASEGReturnCodes returnCode = SASEGReturnCodes.EG_E_SENDMAILFAILED;

                        switch (exc.MapiError)
                        {
                            case GARRETRA.Shared.MapiConstants.MAPI_E_USER_ABORT:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_USER_ABORT;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_FAILURE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_FAILURE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_LOGIN_FAILURE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_LOGIN_FAILURE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_DISK_FULL:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_DISK_FULL;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_INSUFFICIENT_MEMORY:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_INSUFFICIENT_MEMORY;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_BLK_TOO_SMALL:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_BLK_TOO_SMALL;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_TOO_MANY_SESSIONS:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_TOO_MANY_SESSIONS;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_TOO_MANY_FILES:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_TOO_MANY_FILES;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_TOO_MANY_RECIPIENTS:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_TOO_MANY_RECIPIENTS;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_ATTACHMENT_NOT_FOUND:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_ATTACHMENT_NOT_FOUND;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_ATTACHMENT_OPEN_FAILURE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_ATTACHMENT_OPEN_FAILURE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_ATTACHMENT_WRITE_FAILURE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_ATTACHMENT_WRITE_FAILURE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_UNKNOWN_RECIPIENT:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_UNKNOWN_RECIPIENT;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_BAD_RECIPTYPE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_BAD_RECIPTYPE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_NO_MESSAGES:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_NO_MESSAGES;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_INVALID_MESSAGE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_INVALID_MESSAGE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_TEXT_TOO_LARGE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_TEXT_TOO_LARGE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_INVALID_SESSION:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_INVALID_SESSION;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_TYPE_NOT_SUPPORTED:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_TYPE_NOT_SUPPORTED;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_AMBIGUOUS_RECIPIENT:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_AMBIGUOUS_RECIPIENT;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_MESSAGE_IN_USE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_MESSAGE_IN_USE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_NETWORK_FAILURE:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_NETWORK_FAILURE;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_INVALID_EDITFIELDS:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_INVALID_EDITFIELDS;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_INVALID_RECIPS:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_INVALID_RECIPS;
                                break;
                            case GARRETRA.Shared.MapiConstants.MAPI_E_NOT_SUPPORTED:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_NOT_SUPPORTED;
                                break;
                            case 999:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_NO_LIBRARY;
                                break;
                            case 998:
                                returnCode = SASEGReturnCodes.EG_E_MAPI_INVALID_PARAMETER;
                                break;
                        }

                        // Thrown with only the return code; the MAPI exception is not attached.
                        throw new ScriptingException(returnCode);
                    }
                }
            }
            return wasSent;
        }

        [ComVisible(false)]
        internal static string GetErrorString(string key)
        {
            // ResourceManager.GetString returns null for a key that is not in the resources, and
            // callers pass the result straight to string.Format.
            return _resStrings.GetString(key);
        }

        private void PromptUserForCredentials(object reserved, PromptEventArgs e)
        {
            // Handles CredentialManager.Prompt. A server already tried gets null credentials. A
            // match in the saved file is used without a dialog. Otherwise the dialog is shown if
            // prompting is on. If prompting is off and file credentials are not in use, null is
            // returned. If prompting is off but file credentials are still in use, the credentials
            // are left as they are.
            if (alreadyCheckedCredentials(e.Resource.ResourceName))
            {
                e.Credentials = null;
                return;
            }

            if (this.gotCredentials(e))
            {
                return;
            }

            if (this._bPromptForCredentials)
            {
                // Marking file credentials as not in use here means a later request with prompting
                // off returns null rather than leaving credentials in place.
                this.m_UsingFileCredentials = false;
                CredentialsDialog cred = new CredentialsDialog(e);
                cred.TopMost = true;
                cred.ShowDialog();
            }
            else if (!this.m_UsingFileCredentials)
            {
                e.Credentials = null;
            }
        }

        private bool gotCredentials(PromptEventArgs e)
        {
            object lockObj = new Object();
            lock(lockObj)
            {
                // On success, records the server and the supplied user and password in the static
                // fields used for failed-list entries. Example: server S1 is in the saved list,
                // and the failed list has S1 with the same user and password. checkCredentialsFile
                // then clears e.Credentials but still reports SUCCESS, so empty strings are
                // recorded, true is returned, and the caller shows no dialog.
                CredentialReturns fileCredentialStatus = checkCredentialsFile(e);
                if (fileCredentialStatus == CredentialReturns.SUCCESS)
                {
                    m_cServer = e.Resource.ResourceName;
                    UserPassCredentials credentials = (UserPassCredentials) e.Credentials;
                    m_cUserName = credentials != null ? credentials.UserName : "";
                    m_cPassword = credentials != null ? credentials.Password : "";
                    return true;
                }
                return false;
            }
        }

        private static bool alreadyCheckedCredentials(string serverName)
        {
            // Reports a server as already tried only once: the server is removed from the checked
            // list at the same time, and the last file credentials are added to the failed list. A
            // second call for the same server returns false unless it is added again.
            if (CredentialsChecked.Contains(serverName))
            {
                CredentialsListItem cli = new CredentialsListItem(m_cServer, m_cUserName, m_cPassword);
                CredentialsFailedList.Add(cli);
                CredentialsChecked.Remove(serverName);
                return true;
            }

            return false;
        }

         private CredentialReturns checkCredentialsFile(PromptEventArgs e)
        {
            // Try and find in the saved list
            CredentialReturns creds = this.checkCredentials(e);
            // A saved entry exists for the server: check whether the same user and password are
            // recorded as failed, which would mean they are known not to work.
            switch (creds)
            {
                case CredentialReturns.SUCCESS:
                    {
                        this.m_UsingFileCredentials = true;
                        // Check failed list incase server has changed the password.
                        CredentialReturns failedCredentialsStatus = this.checkFailedCredentials(e);

                        switch (failedCredentialsStatus)
                        {
                            case CredentialReturns.SUCCESS:
                                {
                                    // Known-bad credentials are cleared but SUCCESS is still
                                    // returned, so the caller neither uses them nor prompts.
                                    e.Credentials = null;
                                    return CredentialReturns.SUCCESS;
                                }
                            case CredentialReturns.FILENOTFOUND:
                            case CredentialReturns.SERVERNOTFOUND:
                                return CredentialReturns.SUCCESS;
                            default:
                                return CredentialReturns.SUCCESS;
                        }
                    }
                case CredentialReturns.FILENOTFOUND:
                // With no usable saved entry, file credentials are marked not in use; FILENOTFOUND
                // is reported to the caller as SERVERNOTFOUND.
                case CredentialReturns.SERVERNOTFOUND:
                    this.m_UsingFileCredentials = false;
                    break;
            }
            return CredentialReturns.SERVERNOTFOUND;
        }

        private CredentialReturns checkCredentials(PromptEventArgs e)
        {
            // An empty list is reported as FILENOTFOUND, whether the file was missing or just had
            // no server entries.
            if (CredentialsList.Count == 0)
            {
                return CredentialReturns.FILENOTFOUND;
            }

            foreach (CredentialsListItem cred in CredentialsList)
            {
                // Exact, case-sensitive match on the resource name; the first matching entry wins
                // and is copied into a new UserPassCredentials.
                if (cred.ServerName == e.Resource.ResourceName)
                {
                    UserPassCredentials userCredentials = new UserPassCredentials();
                    userCredentials.UserName = cred.UserName;
                    userCredentials.Password = cred.Password;
                    e.Credentials = userCredentials;
                    return CredentialReturns.SUCCESS;
                }
            }
            return CredentialReturns.SERVERNOTFOUND;
        }

        private CredentialReturns checkFailedCredentials(PromptEventArgs e)
        {
            // Compares against e.Credentials, which checkCredentials has just set. A failed entry
            // matches only if both user name and password are equal, so a saved entry whose
            // password has since changed is not blocked by an older failure.
            if (CredentialsFailedList.Count == 0)
            {
                return CredentialReturns.FILENOTFOUND;
            }

            foreach (CredentialsListItem cred in CredentialsFailedList)
            {
                if (cred.ServerName == e.Resource.ResourceName)
                {
                    UserPassCredentials credentials = (UserPassCredentials)e.Credentials;

                    if (credentials.UserName == cred.UserName && credentials.Password == cred.Password)
                    {
                        return CredentialReturns.SUCCESS;
                    }
                }
            }
            return CredentialReturns.SERVERNOTFOUND;
        }
  
        private CredentialReturns getCredentialsFromFile(ArrayList CredList, string CredentialsFile)
        {
            object lockObj = new Object();
            CredentialReturns RtnStatus = CredentialReturns.SUCCESS;
            try
            {     
                lock(lockObj)
                {
                    XmlTextReader cfReader = new XmlTextReader(new FileStream(CredentialsFile, FileMode.Open));
                    // With no resolver, DTDs and external entities referenced by the file are not
                    // fetched.
                    cfReader.XmlResolver = null;

                    CredentialsListItem cred;

                    while (cfReader.Read())
                    {
                        if (cfReader.IsStartElement())
                        {
                            switch (cfReader.Name)
                            {
                                case "xml":
                                    this.m_CredentialsFileVersion = cfReader.GetAttribute("FileVersion");
                                    break;
                                case "server":
                                    cred = new CredentialsListItem();
                                    cred.ServerName = cfReader.GetAttribute("name");
                                    cred.UserName = cfReader.GetAttribute("userid");
                                    cred.Password = cfReader.GetAttribute("password");
                                    // Passwords carrying the encoded prefix are decoded as they
                                    // are read, so the lists hold plain passwords.
                                    cred.Password = this.checkForEncryptedPassword(cred.Password);
                                    CredList.Add(cred);
                                    RtnStatus = CredentialReturns.SUCCESS;
                                    break;
                            }
                        }
                    }

                    cfReader.Close();
                }               
            }
            catch (DirectoryNotFoundException)
            {
                RtnStatus = CredentialReturns.FILENOTFOUND;
            }
            catch (FileNotFoundException)
            {
                RtnStatus = CredentialReturns.FILENOTFOUND;
            }

            return RtnStatus;
        }

        private CredentialReturns getAvailableCredentials()
        {
            return this.getCredentialsFromFile(CredentialsList, this.m_CredentialsFile);
        }

        private CredentialReturns getFailedCredentials()
        {
            return this.getCredentialsFromFile(CredentialsFailedList, this.m_CredentialsFailedFile);
        }

        private string checkForEncryptedPassword(string inString)
        {
            // The prefix check ignores case and surrounding whitespace; the 13 characters of
            // "{garretra001}" are then removed and the rest is read as Base64 UTF-8. Example:
            // "{garretra001}YWJj" gives "abc". Text without the prefix comes back unchanged, and a
            // prefix followed by text that is not valid Base64 throws FormatException.
            if (inString.Trim().ToLowerInvariant().StartsWith("{garretra001}"))
            {
                string outString = inString.Remove(0, 13);
                Byte[] decoded = Convert.FromBase64String(outString);
                UTF8Encoding decode = new UTF8Encoding();
                return decode.GetString(decoded);
            }
            else
            {
                return inString;
            }
        }

        private string encryptPassword(string pwd)
        {
            string rtnVal = pwd;
            // Already-prefixed text is returned unchanged, so a password is never encoded twice.
            // Example: "abc" becomes "{garretra001}YWJj", which checkForEncryptedPassword turns
            // back into "abc".
            if (!pwd.Trim().ToLowerInvariant().StartsWith("{garretra001}"))
            {
                UTF8Encoding encode = new UTF8Encoding();
                Byte[] encoded = encode.GetBytes(pwd);
                rtnVal = "{garretra001}" + Convert.ToBase64String(encoded);
            }
            return rtnVal;
        }

        private void WriteCredentialsFailedFile()
        {
            string inBuffer = "";
            string passwordWork = "";

            // With an empty failed list, nothing is written and any existing failed file stays as
            // it is.
            if (CredentialsFailedList.Count == 0)
            {
                return;
            }

            // Uses the same layout that getCredentialsFromFile reads: an xml root with
            // FileVersion, a credentials element, and one server element per entry, with name,
            // userid and encoded password attributes.
            inBuffer += "<xml FileVersion=\"" + this.m_CredentialsFileVersion + "\">\n";
            inBuffer += "<credentials>\n";
            foreach (CredentialsListItem cred in CredentialsFailedList)
            {
                passwordWork = this.encryptPassword(cred.Password);
                inBuffer += "<server name=\"" + cred.ServerName + "\" userid=\"" + cred.UserName + "\" password=\"" + passwordWork + "\"/>\n";
            }
            inBuffer += "</credentials>\n";
            inBuffer += "</xml>\n";

            // Write the buffer here
            this.WriteBufferToCredentialsFailedFile(inBuffer);
        }

        /// <summary>
        /// Builds new failed-file text from the elements read from the current file together with
        /// the given server entry, then writes it through WriteBufferToCredentialsFailedFile and
        /// returns that method's status.
        /// </summary>
        private int WriteToCredentialsFailedFile(string Server, string UserName, string Password)
        {
            bool missing = false;
            string inBuffer = "";
            string passwordWork = "";
            int RtnStatus = 1;
            object lockObj = new Object();

            try
            {
                lock(lockObj)
                {
                    XmlTextReader cfReader = new XmlTextReader(new FileStream(this.m_CredentialsFailedFile, FileMode.Open));
                    cfReader.XmlResolver = null;

                    passwordWork = this.encryptPassword(Password);

                    while (cfReader.Read())
                    {
                        if (missing)
                        {
                            inBuffer += "<server name=\"" + Server + "\" userid=\"" + UserName + "\" password=\"" + passwordWork + "\"/>\n";
                        }

                        if (cfReader.IsStartElement())
                        {
                            switch (cfReader.Name)
                            {
                                case "xml":
                                    this.m_CredentialsFileVersion = cfReader.GetAttribute("FileVersion");
                                    inBuffer += "<" + cfReader.Name + " version=\"" + this.m_CredentialsFileVersion + "\">\n";
                                    break;
                                case "credentials":
                                    inBuffer += "<" + cfReader.Name + ">\n";
                                    break;
                                case "server":
                                    string SS = cfReader.GetAttribute("name");
                                    string UN = cfReader.GetAttribute("userid");
                                    string PW = cfReader.GetAttribute("password");

                                    inBuffer += "<" + cfReader.Name + " name=\"" + SS + "\" password=\"" + PW + "\" userid=\"" + UN + "\"/>\n";

                                    missing = true;
                                    break;
                            }
                        }
                    }
                    cfReader.Close();
                } 
            }
            catch (FileNotFoundException)
            {
                // When the failed file does not exist yet, the text written holds only this one
                // server entry.
                inBuffer += "<xml version=\"" + this.m_CredentialsFileVersion + "\">\n";
                inBuffer += "<credentials>\n";
                inBuffer += "<server name=\"" + Server + "\" userid=\"" + UserName + "\" password=\"" + passwordWork + "\"/>\n";
                inBuffer += "</credentials>\n";
                inBuffer += "</xml>\n";
            }

            RtnStatus = WriteBufferToCredentialsFailedFile(inBuffer);
            return RtnStatus;
        }

        private int WriteBufferToCredentialsFailedFile(string buffer)
        {
            int RtnStatus = 1;
            object lockObj = new Object();
            // No point in not deleting the file since we are just going to recreate it...
            lock(lockObj)
            {
                // Errors while deleting are ignored because CreateText below creates or overwrites
                // the file either way.
                try
                {
                    if (System.IO.File.Exists(this.m_CredentialsFailedFile))
                    {
                        System.IO.File.Delete(this.m_CredentialsFailedFile);
                    }
                }
                catch (Exception)
                {
                }                
            }

            lock(lockObj)
            {               
                // CreateText writes UTF-8 text and replaces any existing file. An exception while
                // writing is not caught and reaches the caller, which is Dispose.
                using (StreamWriter outFile = System.IO.File.CreateText(this.m_CredentialsFailedFile))
                {
                    outFile.Write(buffer);
                    outFile.Close();
                }      
            }
         
            // Returns 1 whenever the write completes.
            return RtnStatus;
        }

        private void PromptUserForDatasetCredentials(object reserved, DataSetPromptEventArgs e)
        {
            // Dataset prompts never consult the saved credentials file; with prompting off, the
            // event args are left as they are.
            if (this._bPromptForCredentials)
            {
                CredentialsDialog cred = new CredentialsDialog(e);
                cred.TopMost = true;
                cred.ShowDialog();
            }
        }

        private void Dispose(bool disposing)
        {
            // The first call writes the failed credentials file, clears the shared temp folder and
            // cleans up the local session. Later calls, and the finalizer after Quit or Dispose,
            // only set the flag again.
            if (!this._disposed)
            {
                this.WriteCredentialsFailedFile();

                SharedEnvironment.CleanupTempFolder();
                LocalSession.Instance.Cleanup();
            }

            this._disposed = true;
        }

        /// <summary>
        /// If the object is never disposed, the finalizer runs the same cleanup, including writing
        /// the failed credentials file.
        /// </summary>
        ~Application()
        {
            this.Dispose(true);
        }

        #endregion

        #region HTML Style Tasks

        internal static StyleEditor.StyleInfo GetStyleInfo(string styleName)
        {
            // A new finder is built and its style list rebuilt on every call. The built-in styles
            // path is set only when StyleLocations provides one, and the finder's own default
            // applies otherwise.
            StyleEditor.StyleFinder styleFinder = new StyleEditor.StyleFinder();
            if (StyleLocations.BuiltInStylesFolder != null)
            {
                styleFinder.BuiltInStylesPath = StyleLocations.BuiltInStylesFolder;
            }
            styleFinder.BuildStyleList();
            return styleFinder.FindStyleByName(styleName);
        }
        #endregion

        #region Logging
        /// <summary>
        /// Assigned in the static constructor before any other static setup, so the instance and
        /// static methods share one logger for this type.
        /// </summary>
        private static readonly log4net.ILog _logger;
        #endregion

    }
}
