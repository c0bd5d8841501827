/*
 * Adds a one-time AssemblyResolve handler that, when the runtime cannot bind an assembly, looks
 * for a DLL of the same simple name first in the application's base folder and then in the OLAP
 * client engine folder, and loads the first one found.
 */
using System;
using System.IO;
using System.Reflection;

namespace GARRETRA.Shared
{
    /// <summary>Finds assemblies the loader misses in the application folder and the OLAP client engine's folder.</summary>
    public static class AppDomainAssemblyResolver
    {
        private static bool s_Registered;

        public static void RegisterAssemblyResolverEvent()
        {
            lock (typeof(AppDomainAssemblyResolver))
            {
                // The flag makes repeated calls harmless; without it each call would add another
                // handler.
                if (!s_Registered)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                    s_Registered = true;
                }
            }
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string fileName = new AssemblyName(args.Name).Name + ".dll";
            foreach (string folder in new[] { AppDomain.CurrentDomain.BaseDirectory, SharedEnvironment.OLAPAnalyzerFolder })
            {
                string path = Path.Combine(folder, fileName);
                if (System.IO.File.Exists(path))
                {
                    return Assembly.LoadFrom(path);
                }
            }
            return null;
        }
    }
}
