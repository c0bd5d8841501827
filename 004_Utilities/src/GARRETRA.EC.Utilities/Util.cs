using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using GARRETRA.EC.Session;

namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// Shared helpers: the system folder, unique keys, the current session, XML unescaping and class loading.
    /// </summary>
    public static class Util
    {
        private const string c_Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        private static readonly RandomNumberGenerator s_Random = RandomNumberGenerator.Create();

        /// <summary>Folder holding the settings, logs and file cache of this machine's user.</summary>
        public static string SystemFolder
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GARRETRA", "EC");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }

        [ThreadStatic]
        private static ISession s_CurrentSession;

        /// <summary>The session of the calling code: the one the serving program set on this thread, else the process session.</summary>
        public static ISession CurrentSession
        {
            get { return s_CurrentSession ?? LocalSession.Instance; }
            set { s_CurrentSession = value; }
        }

        /// <summary>Returns a random key of letters and digits; fLowerCase keeps it to lower case letters and digits.</summary>
        public static string GetUniqueKey(int length, bool fLowerCase = false)
        {
            byte[] bytes = new byte[length];
            lock (s_Random)
                s_Random.GetBytes(bytes);

            int range = fLowerCase ? 36 : c_Chars.Length;
            char[] key = new char[length];
            for (int i = 0; i < length; i++)
                key[i] = c_Chars[(fLowerCase ? 26 : 0) + bytes[i] % range];
            return new string(key);
        }

        /// <summary>Decodes the character and entity references of escaped XML text.</summary>
        public static string UnescapeXML(string text)
        {
            return WebUtility.HtmlDecode(text);
        }

        /// <summary>Loads the named class from the named assembly.</summary>
        /// <param name="path">Not used: its only caller passes null.</param>
        public static Type ClassLoader(string assemblyName, string className, string path)
        {
            return Assembly.Load(assemblyName).GetType(className, true);
        }
    }
}
