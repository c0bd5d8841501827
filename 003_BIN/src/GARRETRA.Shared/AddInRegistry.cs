/*
 * Collects the add-in assemblies for one application. ConstructAddInRegistry scans two Custom
 * folders for DLLs and records each readable assembly name together with its file path. It then
 * writes a text log of what it registered or skipped to the user's application data folder,
 * replacing the previous log for that application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace GARRETRA.Shared.AddIns
{
    /// <summary>The applications add-ins register for.</summary>
    public enum ApplicationName
    {
        /// <summary>
        /// The member name becomes part of the log file name, for example AddInRegistry_EG.log.
        /// </summary>
        EG,
        EG_OBJECT_MODEL
    }
}

namespace GARRETRA.Shared.AddIns.Management
{
    /// <summary>
    /// The add-in assemblies an application finds in its add-in folders ("Custom" beside the application and under the
    /// user's application data), recorded with a log of what was found.
    /// </summary>
    public class AddInRegistry
    {
        private readonly ApplicationName m_Application;
        private readonly List<AssemblyName> m_AddIns = new List<AssemblyName>();

        private AddInRegistry(ApplicationName application)
        {
            m_Application = application;
        }

        public ApplicationName Application
        {
            get { return m_Application; }
        }

        public IList<AssemblyName> AddIns
        {
            get { return m_AddIns.AsReadOnly(); }
        }

        public static AddInRegistry ConstructAddInRegistry(ApplicationName application, log4net.ILog logger, out string logFile)
        {
            var registry = new AddInRegistry(application);
            var log = new StringBuilder();
            log.AppendFormat("Add-in registry for {0}, {1:u}", application, DateTime.Now).AppendLine();
            foreach (string folder in new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Custom"),
                                              Path.Combine(SharedEnvironment.ApplicationDataFolder, "Custom") })
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                // Assembly names are read from file metadata, so a DLL that is not a managed
                // assembly throws and is skipped. The skip is noted in the text log and also
                // logged as a warning.
                foreach (string file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        AssemblyName name = AssemblyName.GetAssemblyName(file);
                        // The file path is kept so the add-in can later be loaded from where it
                        // was found. The same assembly present in both folders is listed twice.
                        name.CodeBase = file;
                        registry.m_AddIns.Add(name);
                        log.AppendFormat("Registered {0} ({1})", name.FullName, file).AppendLine();
                    }
                    catch (Exception ex)
                    {
                        log.AppendFormat("Skipped {0}: {1}", file, ex.Message).AppendLine();
                        logger.Warn("Add-in not registered: " + file, ex);
                    }
                }
            }

            // The folder may not exist yet on a first run, and creating it first keeps the log
            // write from failing.
            Directory.CreateDirectory(SharedEnvironment.ApplicationDataFolder);
            logFile = Path.Combine(SharedEnvironment.ApplicationDataFolder, "AddInRegistry_" + application + ".log");
            System.IO.File.WriteAllText(logFile, log.ToString());
            return registry;
        }
    }
}
