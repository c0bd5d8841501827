using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Tests.Scripting
{
    /// <summary>
    /// The part's fixture: a test's folder holding the user's application data folder (Mono takes it from XDG_CONFIG_HOME)
    /// with the settings the Application reads (Profiles.xml, the credentials files), and the metadata repository file.
    /// Dispose puts the process-wide settings back and deletes the folder.
    /// </summary>
    internal sealed class UserSettings : IDisposable
    {
        // a metadata server, the workspace server GARRETRAApp and the BIP tree the Application's start needs
        internal const string Repository = @"<Repository Id='A0000001.A5TSTS01' Name='Foundation'>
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

        /// <summary>
        /// Captured before the constructor changes them, so Dispose can restore them; null puts a
        /// variable back to unset.
        /// </summary>
        private readonly string m_OldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private readonly string m_OldRepository = Environment.GetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting);
        internal readonly string Folder;

        internal UserSettings(string prefix)
        {
            // A new folder per instance, so parallel or leftover runs never share settings.
            Folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            // Creating the settings folder also creates Folder and appdata above it.
            Directory.CreateDirectory(SettingsFolder);
            // Set here, before any Application is built, since the settings are looked up under
            // this folder.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        }

        internal string AppData
        {
            get { return Path.Combine(Folder, "appdata"); }
        }

        internal string SettingsFolder
        {
            // For example <temp>/egrun-<32 hex digits>/appdata/SAS/SharedSettings/6.1; the 6.1
            // matches the credentials FileVersion and the project Version.
            get { return Path.Combine(AppData, "SAS", "SharedSettings", "6.1"); }
        }

        /// <summary>Writes the repository file and makes it the metadata server's.</summary>
        internal void WriteRepository()
        {
            string path = Path.Combine(Folder, "repository.xml");
            File.WriteAllText(path, Repository);
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, path);
        }

        /// <summary>Profiles.xml with a profile per name on the repository's metadata server, a user and no password.</summary>
        internal void WriteProfiles(string defaultProfile, params string[] names)
        {
            // The host and port must match the TCPIPConnection of the metadata server in
            // Repository, or the profile reaches no server.
            new XElement("Profiles", new XAttribute("Default", defaultProfile),
                names.Select(name => new XElement("Profile", new XElement("Name", name), new XElement("Description", "Profile " + name),
                    new XElement("Type", "OMS"), new XElement("Hosts", new XElement("Host", new XAttribute("machine", "127.0.0.1"), new XAttribute("port", "8561"))),
                    new XElement("UseIWA", "False"), new XElement("SaveLogin", "True"), new XElement("User", "sasdemo"))))
                .Save(Path.Combine(SettingsFolder, "Profiles.xml"));
        }

        internal static string Encoded(string password)
        {
            // The prefix, then the Base64 of the password's UTF-8 bytes.
            return "{garretra001}" + Convert.ToBase64String(Encoding.UTF8.GetBytes(password));
        }

        /// <summary>A credentials file as the Application reads it: servers with user ids and encoded passwords.</summary>
        internal void WriteCredentials(string fileName, params string[] serverUserPassword)
        {
            var text = new StringBuilder("<xml FileVersion=\"6.1\">\n<credentials>\n");
            // Arguments come in triples of server, user id and password; a count that is not a
            // multiple of three throws IndexOutOfRangeException.
            for (int i = 0; i < serverUserPassword.Length; i += 3)
                text.AppendFormat("<server name=\"{0}\" userid=\"{1}\" password=\"{2}\"/>\n", serverUserPassword[i], serverUserPassword[i + 1], Encoded(serverUserPassword[i + 2]));
            File.WriteAllText(Path.Combine(SettingsFolder, fileName), text.Append("</credentials>\n</xml>\n").ToString());
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_OldAppData);
            Environment.SetEnvironmentVariable(SASOMI.MetadataServer.RepositorySetting, m_OldRepository);
            // Recursive, removing the projects, results and repository file written during the
            // test.
            Directory.Delete(Folder, true);
        }
    }
}
