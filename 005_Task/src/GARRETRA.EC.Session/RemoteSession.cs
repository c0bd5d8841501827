using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using GARRETRA.EC.Object;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Session
{
    /// <summary>
    /// The mid-tier session of one user: its own temporary folder (under the process session's one) and the process
    /// session's object cache and services. The mail server settings are the mid-tier's; the host sets them.
    /// </summary>
    public sealed class RemoteSession : RemoteObject, ISession
    {
        private static readonly ConcurrentDictionary<string, RemoteSession> s_Sessions = new ConcurrentDictionary<string, RemoteSession>();
        private readonly ISession m_Process = LocalSession.Instance;

        public RemoteSession(string userName)
        {
            UserName = userName;
            SessionID = Util.GetUniqueKey(16);
            LastAccess = DateTime.Now;
            s_Sessions[SessionID] = this;
        }

        /// <summary>SMTP server of the mail jobs, "host" or "host:port".</summary>
        public static string MailHostname { get; set; }

        public static string MailAccount { get; set; }

        public static string MailPassword { get; set; }

        public string UserName { get; private set; }

        public string SessionID { get; private set; }

        public DateTime LastAccess { get; private set; }

        public string TempFolderPath
        {
            get
            {
                var folder = Path.Combine(m_Process.TempFolderPath, SessionID);
                System.IO.Directory.CreateDirectory(folder);
                return folder;
            }
        }

        public object GetCachedObject(string key)
        {
            return m_Process.GetCachedObject(key);
        }

        public void AddCachedObject(string key, object value)
        {
            m_Process.AddCachedObject(key, value);
        }

        public object GetService(string name)
        {
            LastAccess = DateTime.Now;
            return m_Process.GetService(name);
        }

        /// <summary>The users of the open sessions, the most recent first.</summary>
        public User[] GetAllUsers()
        {
            return s_Sessions.Values.OrderByDescending(s => s.LastAccess).Select(s => new User
            {
                DisplayName = s.UserName,
                LastAccess = s.LastAccess,
                SessionID = s.SessionID
            }).ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            RemoteSession removed;
            s_Sessions.TryRemove(SessionID, out removed);
            var folder = Path.Combine(m_Process.TempFolderPath, SessionID);
            if (System.IO.Directory.Exists(folder))
                System.IO.Directory.Delete(folder, true);
            base.Dispose(disposing);
        }
    }
}
