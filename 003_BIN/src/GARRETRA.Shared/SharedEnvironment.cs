using System;
using System.IO;

namespace GARRETRA.Shared
{
    /// <summary>
    /// The folders the client keeps its files in: its settings under the user's application data, the settings shared
    /// with the other GARRETRA clients, a temporary folder for this process, and the OLAP client engine's folder.
    /// </summary>
    public static class SharedEnvironment
    {
        private const string c_Version = "6.1";
        private static string s_TempFolder;

        public static string ApplicationName
        {
            get { return "GARRETRA Enterprise Guide Automation"; }
        }

        /// <summary>&lt;ApplicationData&gt;/SAS/EnterpriseGuide/6.1</summary>
        public static string ApplicationDataFolder
        {
            get { return Path.Combine(UserApplicationData, "SAS", "EnterpriseGuide", c_Version); }
        }

        /// <summary>&lt;ApplicationData&gt;/SAS/SharedSettings/6.1, as 002 keeps its saved searches.</summary>
        public static string SharedSettingsFolder
        {
            get { return Path.Combine(UserApplicationData, "SAS", "SharedSettings", c_Version); }
        }

        /// <summary>The OLAP client engine, beside the application.</summary>
        public static string OLAPAnalyzerFolder
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OLAPAnalyzer"); }
        }

        /// <summary>This process's temporary folder, made by InitializeFolders.</summary>
        public static string TempFolder
        {
            get { return s_TempFolder; }
        }

        /// <summary>Makes the application data and shared settings folders and this process's temporary folder.</summary>
        public static void InitializeFolders()
        {
            Directory.CreateDirectory(ApplicationDataFolder);
            Directory.CreateDirectory(SharedSettingsFolder);
            if (s_TempFolder == null)
            {
                s_TempFolder = Path.Combine(Path.GetTempPath(), "SEG" + System.Diagnostics.Process.GetCurrentProcess().Id + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            }
            Directory.CreateDirectory(s_TempFolder);
        }

        /// <summary>Deletes this process's temporary folder.</summary>
        public static void CleanupTempFolder()
        {
            string folder = s_TempFolder;
            s_TempFolder = null;
            if (folder != null && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static string UserApplicationData
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify); }
        }
    }
}
