using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// A distributed message ring: a message broadcast on a named ring reaches the
    /// MessageReceived subscribers of every ring of that name on this machine.
    /// Messages are files in a folder per ring name under the temporary folder, polled by each ring.
    /// </summary>
    public class DMR
    {
        public enum eScope
        {
            Machine
        }

        private const string c_Extension = ".msg";
        private readonly string m_Folder;
        private readonly string m_ID = Guid.NewGuid().ToString("N");
        private readonly bool m_fIgnoreOwn;
        private readonly HashSet<string> m_Seen;
        private readonly Timer m_Timer;

        /// <param name="name">The ring name.</param>
        /// <param name="scope">The reach of the ring.</param>
        /// <param name="fIgnoreOwn">True if this ring does not receive its own broadcasts.</param>
        public DMR(string name, eScope scope, bool fIgnoreOwn)
        {
            m_fIgnoreOwn = fIgnoreOwn;
            m_Folder = Path.Combine(Path.GetTempPath(), "GARRETRA.DMR", name);
            Directory.CreateDirectory(m_Folder);
            m_Seen = new HashSet<string>(Directory.GetFiles(m_Folder, "*" + c_Extension));
            m_Timer = new Timer(Poll, null, 200, 200);
        }

        public event EventHandler MessageReceived;

        /// <param name="id">The message number; receivers act on any message of the ring, so only the text is sent.</param>
        public void Broadcast(int id, string text, eScope scope)
        {
            foreach (var old in new DirectoryInfo(m_Folder).GetFiles())
                if (old.LastWriteTimeUtc < DateTime.UtcNow.AddMinutes(-1))
                    try { old.Delete(); } catch (IOException) { }

            string path = Path.Combine(m_Folder, String.Format("{0}.{1}", m_ID, Guid.NewGuid().ToString("N")));
            File.WriteAllText(path, text, Encoding.UTF8);
            File.Move(path, path + c_Extension);
        }

        private void Poll(object state)
        {
            lock (m_Seen)
                foreach (string path in Directory.GetFiles(m_Folder, "*" + c_Extension).OrderBy(File.GetCreationTimeUtc).ToList())
                    if (m_Seen.Add(path))
                        OnMessage(path);
        }

        private void OnMessage(string path)
        {
            if (m_fIgnoreOwn && Path.GetFileName(path).StartsWith(m_ID, StringComparison.Ordinal))
                return;

            string content;
            try { content = File.ReadAllText(path, Encoding.UTF8); }
            catch (IOException) { return; }

            var handler = MessageReceived;
            if (handler != null)
                handler(new DMRMessage(content), EventArgs.Empty);
        }
    }

    /// <summary>
    /// A message received on a DMR ring; it is the sender of the MessageReceived event.
    /// </summary>
    public class DMRMessage
    {
        internal DMRMessage(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }
}
