using System;
using System.IO;

namespace GARRETRA.Shared
{
    /// <summary>Where the ODS style sheets are: the built-in ones beside the application, the user's own under application data.</summary>
    public static class StyleLocations
    {
        /// <summary>&lt;application folder&gt;/Styles, or null when there is none.</summary>
        public static string BuiltInStylesFolder
        {
            get
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Styles");
                return Directory.Exists(folder) ? folder : null;
            }
        }

        /// <summary>&lt;ApplicationData&gt;/SAS/EnterpriseGuide/6.1/Styles</summary>
        public static string UserStylesFolder
        {
            get { return Path.Combine(SharedEnvironment.ApplicationDataFolder, "Styles"); }
        }
    }
}
