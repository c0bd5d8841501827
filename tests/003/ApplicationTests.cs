/*
 * Tests the scripting Application from a script host's side. Each test first lays out profiles,
 * credentials files or style sheets through m_Settings, then constructs an Application, whose
 * constructor does the start-up work. The test then inspects what start-up left in
 * ConfigurationManager, Broker, CredentialManager and EGOptions rather than in the Application
 * itself. Files must therefore be written before new Application() for start-up to see them.
 * Dispose quits the Application before m_Settings goes.
 */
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
        /// <summary>
        /// xUnit builds a new class instance for each Fact, so every test gets its own UserSettings
        /// created with the "appdata-" argument.
        /// </summary>
        private readonly UserSettings m_Settings = new UserSettings("appdata-");
        // profile names are new in each test: the credentials the Application reads are kept process-wide
        private readonly string m_Profile = "Meta " + Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// Null until a test starts the Application. A test that quits it itself sets it back to
        /// null, so Dispose does not call Quit twice.
        /// </summary>
        private Application m_App;

        /// <summary>
        /// Runs before each test body, so the repository is written before any Application starts
        /// and connects.
        /// </summary>
        public ApplicationTests()
        {
            m_Settings.WriteRepository();
        }

        /// <summary>
        /// Quit comes first: the credentials test shows that quitting writes into
        /// m_Settings.SettingsFolder, so the Application has to be done before m_Settings is
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            if (m_App != null)
                m_App.Quit();
            m_Settings.Dispose();
        }

        /// <summary>
        /// One profile is written with a matching credentials entry. The checks after construction
        /// show that start-up itself made it active and connected it with the password read from
        /// credentials.xml.
        /// </summary>
        [Fact]
        public void StartConnectsTheDefaultProfileWithThePasswordOfTheCredentialsFile()
        {
            m_Settings.WriteProfiles(m_Profile, m_Profile);
            m_Settings.WriteCredentials("credentials.xml", m_Profile, "sasdemo", "pw");

            m_App = new Application();

            // Read from the shared ConfigurationManager, not from m_App, so this checks the effect
            // start-up left there.
            var provider = ConfigurationManager.Instance.ActiveProvider;
            Assert.Equal(m_Profile, provider.ProviderName);
            Assert.True(provider.IsConnected);
            Assert.Equal("pw", provider.Password);
            // the session's directory service logged in on it: its broker sees the repository's servers
            Assert.IsType<Server>(Broker.Instance.Root.Servers["GARRETRAApp"]);
            // Start-up is also expected to leave the client engine assembly under the test's base
            // directory, so a connected provider alone does not pass the test.
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OLAPAnalyzer", "GARRETRA.OCT.OlapClientEngine.dll")));
        }

        [Fact]
        public void ProfilesAreListedAndOneMadeActiveAndAnUnknownOneRefused()
        {
            // Derived from the unique name so it is also new in each test, e.g. "Meta 1a2b3c4d"
            // gives "Meta 1a2b3c4d B".
            string other = m_Profile + " B";
            m_Settings.WriteProfiles(m_Profile, m_Profile, other);
            // WriteCredentials takes a file name followed by triples of name, user and password,
            // so both profiles here get user sasdemo and password pw.
            m_Settings.WriteCredentials("credentials.xml", m_Profile, "sasdemo", "pw", other, "sasdemo", "pw");
            m_App = new Application();

            ISASEGProfiles profiles = m_App.Profiles();
            // Two profiles come back from the three names passed to WriteProfiles, listed in the
            // order given.
            Assert.Equal(2, profiles.Count);
            Assert.Equal(new[] { m_Profile, other }, new[] { profiles[0].Name, profiles[1].Name });
            // Looked up by name, the description is the profile name prefixed with "Profile ".
            Assert.Equal("Profile " + other, profiles[other].Description);
            Assert.Equal("127.0.0.1:8561", profiles[1].HostName + ":" + profiles[1].Port);
            Assert.Equal(other, profiles[(short)1].Name); // a script's small integer

            // Switching makes the named profile active and connected, and the broker again
            // resolves the workspace server through it.
            m_App.SetActiveProfile(other);
            Assert.Equal(other, ConfigurationManager.Instance.ActiveProvider.ProviderName);
            Assert.True(ConfigurationManager.Instance.ActiveProvider.IsConnected);
            Assert.IsType<Server>(Broker.Instance.Root.Servers["GARRETRAApp"]);

            // An unknown name throws with ParamName profileName, and the previous active profile
            // is kept.
            var refused = Assert.Throws<ArgumentOutOfRangeException>(() => m_App.SetActiveProfile("No such profile"));
            Assert.Equal("profileName", refused.ParamName);
            Assert.Equal(other, ConfigurationManager.Instance.ActiveProvider.ProviderName);
        }

        [Fact]
        public void WithoutProfilesTheApplicationStartsWithNoneListed()
        {
            // Only the repository from the constructor exists here: no profiles or credentials are
            // written.
            m_App = new Application();

            Assert.Equal(0, m_App.Profiles().Count);
            // A name that is not listed gives null rather than an exception.
            Assert.Null(m_App.Profiles()["any"]);
            // The check only rules out a metadata connection; a null ActiveProvider would pass it
            // too.
            Assert.False(ConfigurationManager.Instance.ActiveProvider is GARRETRA.EC.Directory.Metadata.OMSProvider);
        }

        [Fact]
        public void OptionsAreNormalisedStylesLookedUpAndBadValuesRefused()
        {
            // The styles folder is built under m_Settings.AppData and filled with one sheet,
            // Harbour.css, before the Application starts.
            string styles = Path.Combine(m_Settings.AppData, "SAS", "EnterpriseGuide", "6.1", "Styles");
            Directory.CreateDirectory(styles);
            File.WriteAllText(Path.Combine(styles, "Harbour.css"), ".body { color: navy; }");
            m_App = new Application();

            // a graph format is taken in any case and kept upper case
            m_App.GraphImageFormat = "png";
            Assert.Equal("PNG", m_App.GraphImageFormat);
            // Accepted as given; it is read back unchanged at the end, after CUBE is refused.
            m_App.QueryOutputTableType = "REPORT";

            // styles are looked up among the style sheets
            m_App.HTMLODSStyle = "harbour";
            m_App.GarretraReportStyle = "Harbour";
            // Lookup ignores case but returns the sheet's own spelling, so "harbour" reads back as
            // "Harbour".
            Assert.Equal("Harbour", m_App.HTMLODSStyle);
            Assert.Equal("Harbour", m_App.GarretraReportStyle);
            // Setting the HTML style also sets the global HtmlStyleUrl to the sheet's full path,
            // and the report style's category becomes "User".
            Assert.Equal(Path.Combine(styles, "Harbour.css"), EGOptions.Instance.HtmlStyleUrl);
            Assert.Equal("User", EGOptions.Instance.GarretraReportStyleCategory);

            // Each refusal carries its own return code and quotes the rejected value in its
            // message.
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_GRAPH_IMAGE_FORMAT, "\"BMP\"", () => m_App.GraphImageFormat = "BMP");
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_STYLE, "\"Sunset\"", () => m_App.HTMLODSStyle = "Sunset");
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_STYLE, "\"Sunset\"", () => m_App.GarretraReportStyle = "Sunset");
            AssertRefused(SASEGReturnCodes.EG_E_INVALID_OUTPUT_TABLE_TYPE, "\"CUBE\"", () => m_App.QueryOutputTableType = "CUBE");
            // a refused value leaves the option as it was
            Assert.Equal("PNG", m_App.GraphImageFormat);
            Assert.Equal("Harbour", m_App.HTMLODSStyle);
            Assert.Equal("REPORT", m_App.QueryOutputTableType);
        }

        /// <summary>
        /// The HResult must be the return code ORed onto 0x80040000; unchecked is needed because
        /// that literal is larger than int.MaxValue. A code of 5, for example, would give
        /// 0x80040005. The message must contain the value in double quotes.
        /// </summary>
        private static void AssertRefused(SASEGReturnCodes code, string named, Action set)
        {
            var refused = Assert.Throws<ScriptingException>(set);
            Assert.Equal(unchecked((int)0x80040000) | (int)code, refused.HResult);
            Assert.Contains(named, refused.Message);
        }

        [Fact]
        public void CredentialsAreReadFromTheirFilesAndTheFailedOnesWrittenBack()
        {
            // Both names derive from the unique profile, so the process-wide credentials hold
            // nothing for them from earlier tests.
            string server = m_Profile + " app", stale = m_Profile + " stale";
            m_Settings.WriteCredentials("credentials.xml", server, "appuser", "app pw", stale, "olduser", "old pw");
            // The stale entry sits in both files, and its presence in the failed file is what
            // keeps it from being given out.
            m_Settings.WriteCredentials("credentials.failed.xml", stale, "olduser", "old pw");
            m_App = new Application();
            // With prompting off, the refused request below throws CredentialException instead of
            // waiting on a dialog.
            m_App.PromptForCredentials = false;

            // a server's credentials are asked for: those of the credentials file are given
            var given = (UserPassCredentials)CredentialManager.GetCredentials(new Resource("1", server, ResourceType.GARRETRA, false));
            Assert.Equal("appuser", given.UserName);
            Assert.Equal("app pw", given.Password);
            // those that failed before are not given again
            Assert.Throws<CredentialException>(() => CredentialManager.GetCredentials(new Resource("2", stale, ResourceType.GARRETRA, false)));

            // on quitting, the failed credentials are written back, passwords encoded
            File.Delete(Path.Combine(m_Settings.SettingsFolder, "credentials.failed.xml"));
            // The failed file was deleted just before this, so the file loaded next can only be
            // one that Quit wrote.
            m_App.Quit();
            // Cleared so Dispose does not quit again.
            m_App = null;
            XElement failed = XElement.Load(Path.Combine(m_Settings.SettingsFolder, "credentials.failed.xml"));
            XElement written = failed.Descendants("server").Single(s => (string)s.Attribute("name") == stale);
            Assert.Equal("olduser", (string)written.Attribute("userid"));
            // The stored password has to equal UserSettings.Encoded of the plain one.
            Assert.Equal(UserSettings.Encoded("old pw"), (string)written.Attribute("password"));
            // The written root also carries FileVersion 6.1.
            Assert.Equal("6.1", (string)failed.Attribute("FileVersion"));
        }
    }
}
