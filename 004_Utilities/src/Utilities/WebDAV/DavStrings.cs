/*
 * Looks up named strings in the assembly's WebDAV resource table through one ResourceManager that
 * is created when first needed.
 */
using System;
using System.Resources;
using System.Reflection;

namespace GARRETRA.EC.Utilities.WebDAV
{
    public sealed class DavStrings
    {
        /// <summary>
        /// Null until RM is first read; later reads reuse the same instance.
        /// </summary>
        static ResourceManager resourceMgr;
        
        /// <summary>
        /// The private constructor blocks instances, since every member is static.
        /// </summary>
        private DavStrings() { }
        
        public static ResourceManager RM
        {
            get {
                if (resourceMgr == null) {
                    resourceMgr = new ResourceManager("GARRETRA.EC.Utilities.WebDAV.DavStrings"
                                            , Assembly.GetExecutingAssembly());
                }
                return resourceMgr;
            }
        }

        public static string GetString(string name)
        {
            if (name == null) {
                throw new ArgumentNullException("name");
            }
            // ResourceManager.GetString returns null when no resource has this name.
            return RM.GetString(name);
        }
    }
}
