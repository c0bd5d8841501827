using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.Shared;

namespace GARRETRA.EG.SDS.Configuration
{
    /// <summary>Credentials a metadata profile needs to connect; set Userid and Password, or Cancel.</summary>
    public class CredentialsRequiredEventArgs : CancelEventArgs
    {
        public CredentialsRequiredEventArgs(string providerName, string userid)
        {
            ProviderName = providerName;
            Userid = userid;
        }

        public string ProviderName { get; private set; }
        public string Userid { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// The metadata server profiles of the user (002's <see cref="Provider"/>s), read from Profiles.xml in the shared
    /// settings folder: &lt;Profiles Default="name"&gt;&lt;Profile&gt;...&lt;/Profile&gt;...&lt;/Profiles&gt;, each Profile as
    /// Provider writes it. The file is read again when it changes. When a server refuses a profile's login, the
    /// CredentialsRequired handlers are asked for credentials. Without an active profile the active provider is the
    /// null provider: no metadata, local work only.
    /// </summary>
    public sealed class ConfigurationManager
    {
        public const string ProfilesFileName = "Profiles.xml";

        private static readonly ConfigurationManager s_Instance = new ConfigurationManager();
        private readonly object m_Sync = new object();
        private readonly Provider m_NullProvider = new NullProvider();
        private Dictionary<string, Provider> m_Providers = new Dictionary<string, Provider>();
        private string m_LoadedFile;
        private DateTime m_LoadedTime;
        private string m_ActiveName;
        private bool m_ActiveChosen;

        public event EventHandler<CredentialsRequiredEventArgs> CredentialsRequired;

        private ConfigurationManager()
        {
        }

        public static ConfigurationManager Instance
        {
            get { return s_Instance; }
        }

        public static string ProfilesFile
        {
            get { return Path.Combine(SharedEnvironment.SharedSettingsFolder, ProfilesFileName); }
        }

        /// <summary>The profiles by name, in the file's order.</summary>
        public IDictionary<string, Provider> Providers
        {
            get
            {
                lock (m_Sync)
                {
                    Load();
                    return m_Providers;
                }
            }
        }

        /// <summary>The profile to connect to: the one set, else the file's default; the null provider when none.</summary>
        public Provider ActiveProvider
        {
            get
            {
                lock (m_Sync)
                {
                    Load();
                    Provider provider;
                    if (m_ActiveName != null && m_Providers.TryGetValue(m_ActiveName, out provider))
                    {
                        return provider;
                    }
                    return m_NullProvider;
                }
            }
            set
            {
                lock (m_Sync)
                {
                    Load();
                    m_ActiveChosen = true;
                    m_ActiveName = (value == null || value is NullProvider) ? null : value.ProviderName;
                }
            }
        }

        /// <summary>Asks the handlers for the credentials of the profile; false when none were given.</summary>
        internal void OnCredentialsNeeded(object sender, ref CredentialsEventArgs e)
        {
            var args = new CredentialsRequiredEventArgs(e.ProviderName, e.Userid);
            EventHandler<CredentialsRequiredEventArgs> handler = CredentialsRequired;
            if (handler == null)
            {
                args.Cancel = true;
            }
            else
            {
                handler(this, args);
            }
            e.Cancel = args.Cancel;
            if (!args.Cancel)
            {
                e.Userid = args.Userid;
                e.Password = args.Password;
            }
        }

        private void Load()
        {
            string file = ProfilesFile;
            DateTime time = System.IO.File.Exists(file) ? System.IO.File.GetLastWriteTimeUtc(file) : DateTime.MinValue;
            if (file == m_LoadedFile && time == m_LoadedTime)
            {
                return;
            }
            m_LoadedFile = file;
            m_LoadedTime = time;

            var providers = new Dictionary<string, Provider>();
            string defaultName = null;
            if (time != DateTime.MinValue)
            {
                var document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(file);
                XmlElement root = document.DocumentElement;
                defaultName = root.GetAttribute("Default");
                foreach (XmlNode node in root.SelectNodes("Profile"))
                {
                    XmlNode type = node.SelectSingleNode("Type");
                    if (type != null && type.InnerText != "OMS")
                    {
                        continue;
                    }
                    Provider provider = new OMSProvider(node);
                    if (!string.IsNullOrEmpty(provider.ProviderName) && !providers.ContainsKey(provider.ProviderName))
                    {
                        provider.ApplicationName = SharedEnvironment.ApplicationName;
                        provider.CredentialsNeeded += OnCredentialsNeeded;
                        providers.Add(provider.ProviderName, provider);
                    }
                }
            }
            m_Providers = providers;
            if (m_ActiveChosen && m_ActiveName != null && !providers.ContainsKey(m_ActiveName))
            {
                // the profile chosen is gone: back to the file's default
                m_ActiveChosen = false;
            }
            if (!m_ActiveChosen)
            {
                m_ActiveName = string.IsNullOrEmpty(defaultName) ? null : defaultName;
            }
        }
    }
}
