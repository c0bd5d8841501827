/*
 * Keeps one process-wide session, created lazily on first use, that holds an object cache, a
 * per-instance temporary folder and a set of services built by reflection. GetService resolves a
 * name to a concrete [Remotable] type in the loaded assemblies, then creates or reuses one
 * instance of that type and stores it under the requested name. Cleanup disposes those instances
 * once each and empties everything.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Session
{
    /// <summary>
    /// The session of this process: the RMP object cache, a temporary folder, and the named
    /// services, each created on first request from the [Remotable] class called Name or NameService
    /// (one instance per class: "Directory" and "DirectoryService" name the same service).
    /// </summary>
    public sealed class LocalSession : RemoteObject, ISession
    {
        private static readonly Lazy<LocalSession> s_Instance = new Lazy<LocalSession>(() => new LocalSession());
        private readonly ConcurrentDictionary<string, object> m_Cache = new ConcurrentDictionary<string, object>();
        private readonly ConcurrentDictionary<string, object> m_Services = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The GUID gives each session its own folder under &lt;temp&gt;/GARRETRA.EC; the folder is
        /// only created when TempFolderPath is read.
        /// </summary>
        private readonly string m_TempFolder = Path.Combine(Path.GetTempPath(), "GARRETRA.EC", Guid.NewGuid().ToString("N"));

        private LocalSession()
        {
        }

        public static LocalSession Instance
        {
            get { return s_Instance.Value; }
        }

        public string TempFolderPath
        {
            get
            {
                // Because the folder is created on every read, it exists again even after Cleanup
                // has deleted it.
                Directory.CreateDirectory(m_TempFolder);
                return m_TempFolder;
            }
        }

        public object GetCachedObject(string key)
        {
            object value;
            // A missing key and a stored null both return null.
            return m_Cache.TryGetValue(key, out value) ? value : null;
        }

        public void AddCachedObject(string key, object value)
        {
            m_Cache[key] = value;
        }

        public object GetService(string name)
        {
            return m_Services.GetOrAdd(name, n =>
            {
                Type type = FindServiceType(n);
                // Reusing an existing instance of the found type lets "Directory" and
                // "DirectoryService" share one object while each name gets its own dictionary
                // entry.
                return m_Services.Values.FirstOrDefault(s => s.GetType() == type) ?? Activator.CreateInstance(type);
            });
        }

        /// <summary>Disposes the services and deletes the temporary folder.</summary>
        public void Cleanup()
        {
            // Distinct is needed because two names can point at one instance, which would
            // otherwise be disposed twice.
            foreach (var service in m_Services.Values.Distinct().OfType<IDisposable>())
                service.Dispose();
            m_Services.Clear();
            m_Cache.Clear();
            if (Directory.Exists(m_TempFolder))
                Directory.Delete(m_TempFolder, true);
        }

        private static Type FindServiceType(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                // If some types in an assembly fail to load, the ones that did load are still
                // searched.
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }

                Type type = types.FirstOrDefault(t => (t.Name == name || t.Name == name + "Service")
                                                      && !t.IsAbstract && Common.IsRemotable(t));
                if (type != null)
                    return type;
            }
            throw new ArgumentException(String.Format("Service not found: {0}", name), "name");
        }
    }
}
