using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Broker = GARRETRA.EC.Directory.Model.Broker;
using Server = GARRETRA.EC.Directory.Model.Server;
using File = System.IO.File;
using GARRETRA.EG.DataAccess.Credentials;
using GARRETRA.EG.Options;
using GARRETRA.EG.Scripting;
using GARRETRA.EG.SDS.Configuration;
using Xunit;

namespace Tests.Scripting
{
    /// <summary>
    /// The scripting Application as a script host drives it: its start on the metadata profiles of the user's settings
    /// (connected through 002 against a repository file each test writes), the credentials files, profiles and options.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting, the user's settings folder and the session are process-wide
    public class ApplicationTests : IDisposable
    {
        // a metadata server, the workspace server GARRETRAApp and the BIP tree the Application's start needs (the other 003 tests use it too)
        internal const string c_Repository = @"<Repository Id='A0000001.A5TSTS01' Name='Foundation'>
<Person Id='A5TSTS01.P0000001' Name='sasdemo' UsageVersion='1000000'>
 <Logins><Login Id='A5TSTS01.L0000001' UserID='sasdemo' Password='pw'><Domain><AuthenticationDomain Id='A5TSTS01.D0000001' Name='DefaultAuth'/></Domain></Login></Logins></Person>
<ServerContext Id='A5TSTS01.M0000001' Name='GARRETRAMeta'><UsingComponents><LogicalServer Id='A5TSTS01.M0000002' Name='Meta Logical' ClassIdentifier='0217E202-B560-11DB-AD91-001083FF6836'>
 <UsingComponents><ServerComponent Id='A5TSTS01.M0000003' Name='Meta Server'><SourceConnections><TCPIPConnection Id='A5TSTS01.M0000004' HostName='127.0.0.1' Port='8561'/></SourceConnections></ServerComponent></UsingComponents>
</LogicalServer></UsingComponents></ServerContext>
<ServerContext Id='A5TSTS01.W0000001' Name='GARRETRAApp' ClassIdentifier='GARRETRA Application Server' UsageVersion='1000000'><UsingComponents>
 <LogicalServer Id='A5TSTS01.W0000002' Name='App Workspace' ClassIdentifier='440196D4-90F0-11D0-9F41-00A024BB830C'><UsingComponents><ServerComponent Id='A5TSTS01.W0000003' Name='App Server'>
  <SourceConnections><TCPIPConnection Id='A5TSTS01.W0000004' HostName='127.0.0.1' Port='8591'><Domain><AuthenticationDomain ObjRef='A5TSTS01.D0000001'/></Domain></TCPIPConnection></SourceConnections>
 </ServerComponent></UsingComponents></LogicalServer></UsingComponents></ServerContext>
<SoftwareComponent Id='A5TSTS01.C0000001' Name='BIP Service'><SoftwareTrees><Tree Id='A5TSTS01.F0000001' Name='Shared Data' TreeType='BIP Folder' PublicType='Folder' UsageVersion='1000000'/></SoftwareTrees></SoftwareComponent>
</Repository>";

        private readonly string m_Repository = Path.Combine(Path.GetTempPath(), "oms-" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly string m_AppData = Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"));
        private readonly string m_OldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string m_OldRepository = Environment.GetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting);
        // profile names are new in each test: the credentials the Application reads are kept process-wide
        private readonly string m_Profile = "Meta " + Guid.NewGuid().ToString("N").Substring(0, 8);
        private Application m_App;

        public ApplicationTests()
        {
            File.WriteAllText(m_Repository, c_Repository);
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, m_Repository);
            // the user's application data folder (Mono takes it from XDG_CONFIG_HOME)
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_AppData);
            Directory.CreateDirectory(SettingsFolder);
        }

        public void Dispose()
        {
            if (m_App != null)
                m_App.Quit();
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_OldAppData);
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, m_OldRepository);
            File.Delete(m_Repository);
            if (Directory.Exists(m_AppData))
                Directory.Delete(m_AppData, true);
        }

        private string SettingsFolder
        {
            get { return Path.Combine(m_AppData, "SAS", "SharedSettings", "6.1"); }
        }

        /// <summary>Profiles.xml with a profile per name on the repository's metadata server, a user and no password.</summary>
        private void WriteProfiles(string defaultProfile, params string[] names)
        {
            new XElement("Profiles", new XAttribute("Default", defaultProfile),
                names.Select(name => new XElement("Profile", new XElement("Name", name), new XElement("Description", "Profile " + name),
                    new XElement("Type", "OMS"), new XElement("Hosts", new XElement("Host", new XAttribute("machine", "127.0.0.1"), new XAttribute("port", "8561"))),
                    new XElement("UseIWA", "False"), new XElement("SaveLogin", "True"), new XElement("User", "sasdemo"))))
                .Save(Path.Combine(SettingsFolder, "Profiles.xml"));
        }

        private static string Encoded(string password)
        {
            return "{garretra001}" + Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
        }

        /// <summary>A credentials file as the Application reads it: servers with user ids and encoded passwords.</summary>
        private void WriteCredentials(string fileName, params string[] serverUserPassword)
        {
            var text = new StringBuilder("<xml FileVersion=\"6.1\">\n<credentials>\n");
            for (int i = 0; i < serverUserPassword.Length; i += 3)
                text.AppendFormat("<server name=\"{0}\" userid=\"{1}\" password=\"{2}\"/>\n", serverUserPassword[i], serverUserPassword[i + 1], Encoded(serverUserPassword[i + 2]));
            File.WriteAllText(Path.Combine(SettingsFolder, fileName), text.Append("</credentials>\n</xml>\n").ToString());
        }

        [Fact]
        public void StartConnectsTheDefaultProfileWithThePasswordOfTheCredentialsFile()
        {
            WriteProfiles(m_Profile, m_Profile);
            WriteCredentials("credentials.xml", m_Profile, "sasdemo", "pw");

            m_App = new Application();

            var provider = ConfigurationManager.Instance.ActiveProvider;
            Assert.Equal(m_Profile, provider.ProviderName);
            Assert.True(provider.IsConnected);
            Assert.Equal("pw", provider.Password);
            // the session's directory service logged in on it: its broker sees the repository's servers
            Assert.IsType<Server>(Broker.Instance.Root.Servers["GARRETRAApp"]);
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OLAPAnalyzer", "GARRETRA.OCT.OlapClientEngine.dll")));
        }

        [Fact]
        public void ProfilesAreListedAndOneMadeActiveAndAnUnknownOneRefused()
        {
            string other = m_Profile + " B";
            WriteProfiles(m_Profile, m_Profile, other);
            WriteCredentials("credentials.xml", m_Profile, "sasdemo", "pw", other, "sasdemo", "pw");
            m_App = new Application();

            ISASEGProfiles profiles = m_App.Profiles();
            Assert.Equal(2, profiles.Count);
            Assert.Equal(new[] { m_Profile, other }, new[] { profiles[0].Name, profiles[1].Name });
            Assert.Equal("Profile " + other, profiles[other].Description);
            Assert.Equal("127.0.0.1:8561", profiles[1].HostName + ":" + profiles[1].Port);

            m_App.SetActiveProfile(other);
            Assert.Equal(other, ConfigurationManager.Instance.ActiveProvider.ProviderName);
            Assert.True(ConfigurationManager.Instance.ActiveProvider.IsConnected);
            Assert.IsType<Server>(Broker.Instance.Root.Servers["GARRETRAApp"]);

            var refused = Assert.Throws<ArgumentOutOfRangeException>(() => m_App.SetActiveProfile("No such profile"));
            Assert.Equal("profileName", refused.ParamName);
            Assert.Equal(other, ConfigurationManager.Instance.ActiveProvider.ProviderName);
        }

        [Fact]
        public void WithoutProfilesTheApplicationStartsWithNoneListed()
        {
            m_App = new Application();

            Assert.Equal(0, m_App.Profiles().Count);
            Assert.Null(m_App.Profiles()["any"]);
            Assert.False(ConfigurationManager.Instance.ActiveProvider is GARRETRA.EC.Directory.Metadata.OMSProvider);
        }

        [Fact]
        public void OptionsAreSetAndReadBackAndBadValuesRefused()
        {
            string styles = Path.Combine(m_AppData, "SAS", "EnterpriseGuide", "6.1", "Styles");
            Directory.CreateDirectory(styles);
            File.WriteAllText(Path.Combine(styles, "Harbour.css"), ".body { color: navy; }");
            m_App = new Application();

            foreach (bool value in new[] { true, false })
            {
                m_App.RunAutoexecFlow = m_App.GenHTML = m_App.GenRTF = m_App.GenPDF = m_App.GenListing = m_App.GenGarretraReport = value;
                m_App.TaskUseProcSQLForSort = m_App.TaskCustomCodeBefore = m_App.TaskCustomCodeAfter = value;
                m_App.CodeCustomCodeBefore = m_App.CodeCustomCodeAfter = m_App.PromptForCredentials = value;
                Assert.All(new[] { m_App.RunAutoexecFlow, m_App.GenHTML, m_App.GenRTF, m_App.GenPDF, m_App.GenListing, m_App.GenGarretraReport,
                    m_App.TaskUseProcSQLForSort, m_App.TaskCustomCodeBefore, m_App.TaskCustomCodeAfter, m_App.CodeCustomCodeBefore,
                    m_App.CodeCustomCodeAfter, m_App.PromptForCredentials }, v => Assert.Equal(value, v));
            }
            Assert.False(EGOptions.Instance.ShowOutput);

            foreach (string format in new[] { "ACTIVEX", "JAVA", "JPEG", "GIF", "ACTIVEXIMAGE", "JAVAIMAGE", "SASEMF", "PNG" })
            {
                m_App.GraphImageFormat = format.ToLowerInvariant();
                Assert.Equal(format, m_App.GraphImageFormat);
            }
            foreach (string type in new[] { "TABLE", "VIEW", "REPORT" })
            {
                m_App.QueryOutputTableType = type;
                Assert.Equal(type, m_App.QueryOutputTableType);
            }
            m_App.PDFODSStyle = "Printer";
            m_App.RTFODSStyle = "Journal";
            m_App.TaskDefaultFootnote = "Made by a script";
            Assert.Equal(new[] { "Printer", "Journal", "Made by a script" }, new[] { m_App.PDFODSStyle, m_App.RTFODSStyle, m_App.TaskDefaultFootnote });

            // styles are looked up among the style sheets
            m_App.HTMLODSStyle = "harbour";
            m_App.GarretraReportStyle = "Harbour";
            Assert.Equal("Harbour", m_App.HTMLODSStyle);
            Assert.Equal("Harbour", m_App.GarretraReportStyle);
            Assert.Equal(Path.Combine(styles, "Harbour.css"), EGOptions.Instance.HtmlStyleUrl);
            Assert.Equal("User", EGOptions.Instance.GarretraReportStyleCategory);

            AssertRefused(SASEGReturnCodes.EG_E_INVALID_GRAPH_IMAGE_FORMAT, "\"BMP\"", () => m_App.GraphImageFormat = "BMP");
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_STYLE, "\"Sunset\"", () => m_App.HTMLODSStyle = "Sunset");
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_STYLE, "\"Sunset\"", () => m_App.GarretraReportStyle = "Sunset");
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_OUTPUT_TABLE_TYPE, "\"CUBE\"", () => m_App.QueryOutputTableType = "CUBE");
            // a refused value leaves the option as it was
            Assert.Equal("PNG", m_App.GraphImageFormat);
            Assert.Equal("Harbour", m_App.HTMLODSStyle);
            Assert.Equal("REPORT", m_App.QueryOutputTableType);
        }

        private static void AssertRefused(SASEGReturnCodes code, string named, Action set)
        {
            var refused = Assert.Throws<ScriptingException>(set);
            Assert.Equal(unchecked((int)0x80040000) | (int)code, refused.HResult);
            Assert.Contains(named, refused.Message);
        }

        [Fact]
        public void CredentialsAreReadFromTheirFilesAndTheFailedOnesWrittenBack()
        {
            string server = m_Profile + " app", stale = m_Profile + " stale";
            WriteCredentials("credentials.xml", server, "appuser", "app pw", stale, "olduser", "old pw");
            WriteCredentials("credentials.failed.xml", stale, "olduser", "old pw");
            m_App = new Application();
            m_App.PromptForCredentials = false;

            // a server's credentials are asked for: those of the credentials file are given
            var given = (UserPassCredentials)CredentialManager.GetCredentials(new Resource("1", server, ResourceType.GARRETRA, false));
            Assert.Equal("appuser", given.UserName);
            Assert.Equal("app pw", given.Password);
            // those that failed before are not given again
            Assert.Throws<CredentialException>(() => CredentialManager.GetCredentials(new Resource("2", stale, ResourceType.GARRETRA, false)));

            // on quitting, the failed credentials are written back, passwords encoded
            File.Delete(Path.Combine(SettingsFolder, "credentials.failed.xml"));
            m_App.Quit();
            m_App = null;
            XElement failed = XElement.Load(Path.Combine(SettingsFolder, "credentials.failed.xml"));
            XElement written = failed.Descendants("server").Single(s => (string)s.Attribute("name") == stale);
            Assert.Equal("olduser", (string)written.Attribute("userid"));
            Assert.Equal(Encoded("old pw"), (string)written.Attribute("password"));
            Assert.Equal("6.1", (string)failed.Attribute("FileVersion"));
        }
    }
}
