/*
 * Process-wide singleton that loads the graph assembly by name on the first request and returns
 * the same Assembly after that. The lock on the instance keeps two threads from loading it at the
 * same time.
 */
using System.Reflection;

namespace GTL_Managed_Windows_Interfaces
{
    //Loads the graph assembly (006_gtl, assembly "gtl") whose types the wrappers create by name.
    public class GTLGraphLoadManager
    {
        public const string GraphAssemblyName = "gtl";

        static GTLGraphLoadManager s_instance = new GTLGraphLoadManager();
        private Assembly _graphAssembly = null;
        private GTLGraphLoadManager() { }

        public static GTLGraphLoadManager Instance
        {
            get { return s_instance; }
        }

        public Assembly LoadGraphAssembly()
        {
            lock (this)
            {
                if (_graphAssembly == null)
                {
                    // If Load throws, the field stays null and the next call tries again.
                    _graphAssembly = Assembly.Load(GraphAssemblyName);
                }
                return _graphAssembly;
            }
        }
    }
}
