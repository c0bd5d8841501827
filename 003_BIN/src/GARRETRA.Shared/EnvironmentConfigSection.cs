using System;
using System.Collections.Specialized;
using System.Configuration;

namespace GARRETRA.Shared
{
    /// <summary>
    /// The &lt;environment&gt; section of the application's configuration file: each key/value pair becomes an environment
    /// variable of the process.
    /// </summary>
    public static class EnvironmentConfigSection
    {
        public const string SectionName = "environment";

        public static void ProcessAppConfigEnvironmentSection(log4net.ILog logger)
        {
            var section = System.Configuration.ConfigurationManager.GetSection(SectionName) as NameValueCollection;
            if (section == null)
            {
                return;
            }
            foreach (string key in section.AllKeys)
            {
                logger.DebugFormat("Environment from the configuration file: {0}={1}", key, section[key]);
                Environment.SetEnvironmentVariable(key, section[key]);
            }
        }
    }
}
