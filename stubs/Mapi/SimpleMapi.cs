// Stands in for Simple MAPI (MAPI32.dll's MAPISendMail), Windows' mail client interface: a plain client that takes
// each message it is given (recipients, subject, text, attached files) and puts it in an outbox folder, the folder
// the environment setting MAPI_OUTBOX names: one folder per message holding message.txt and a copy of each attachment.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Stubs.Mapi
{
    /// <summary>A recipient (MapiRecipDesc): its class (MAPI_TO, MAPI_CC) and its address.</summary>
    public class MapiRecipient
    {
        public const int MAPI_TO = 1;
        public const int MAPI_CC = 2;

        public MapiRecipient(int recipClass, string address)
        {
            RecipClass = recipClass;
            Address = address;
        }

        public int RecipClass { get; private set; }
        public string Address { get; private set; }
    }

    /// <summary>A message (MapiMessage): subject, text, recipients and the files attached (MapiFileDesc: path, name).</summary>
    public class MapiMessage
    {
        private readonly List<MapiRecipient> m_Recipients = new List<MapiRecipient>();
        private readonly List<KeyValuePair<string, string>> m_Files = new List<KeyValuePair<string, string>>();

        public string Subject { get; set; }
        public string NoteText { get; set; }
        public IList<MapiRecipient> Recipients { get { return m_Recipients; } }
        /// <summary>The attached files: the path of each and the name the message gives it.</summary>
        public IList<KeyValuePair<string, string>> Files { get { return m_Files; } }
    }

    public static class SimpleMapi
    {
        /// <summary>The environment setting naming the outbox folder.</summary>
        public const string OutboxSetting = "MAPI_OUTBOX";

        private const int SUCCESS_SUCCESS = 0;
        private const int MAPI_E_LOGIN_FAILURE = 3;
        private const int MAPI_E_ATTACHMENT_NOT_FOUND = 11;
        private const int MAPI_E_UNKNOWN_RECIPIENT = 14;
        private const int MAPI_E_INVALID_RECIPS = 25;

        private static int s_Count;

        /// <summary>
        /// Sends message (without dialog) and returns the MAPI code: MAPI_E_LOGIN_FAILURE when there is no outbox,
        /// MAPI_E_INVALID_RECIPS when it has no recipient, MAPI_E_UNKNOWN_RECIPIENT for an address that is not
        /// name@host, MAPI_E_ATTACHMENT_NOT_FOUND for a file that is not there.
        /// </summary>
        public static int MAPISendMail(string profile, string password, MapiMessage message)
        {
            string outbox = Environment.GetEnvironmentVariable(OutboxSetting);
            if (string.IsNullOrEmpty(outbox) || !Directory.Exists(outbox))
                return MAPI_E_LOGIN_FAILURE;
            if (message.Recipients.Count == 0)
                return MAPI_E_INVALID_RECIPS;
            foreach (MapiRecipient r in message.Recipients)
            {
                int at = r.Address.IndexOf('@');
                if (at <= 0 || at == r.Address.Length - 1)
                    return MAPI_E_UNKNOWN_RECIPIENT;
            }
            foreach (KeyValuePair<string, string> f in message.Files)
            {
                if (!File.Exists(f.Key))
                    return MAPI_E_ATTACHMENT_NOT_FOUND;
            }

            string folder = Path.Combine(outbox, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Interlocked.Increment(ref s_Count));
            Directory.CreateDirectory(folder);
            var text = new StringBuilder();
            text.Append("Profile: ").Append(profile).Append("\n");
            text.Append("To: ").Append(Addresses(message, MapiRecipient.MAPI_TO)).Append("\n");
            text.Append("Cc: ").Append(Addresses(message, MapiRecipient.MAPI_CC)).Append("\n");
            text.Append("Subject: ").Append(message.Subject).Append("\n");
            foreach (KeyValuePair<string, string> f in message.Files)
            {
                File.Copy(f.Key, Path.Combine(folder, f.Value));
                text.Append("Attachment: ").Append(f.Value).Append("\n");
            }
            text.Append("\n").Append(message.NoteText);
            File.WriteAllText(Path.Combine(folder, "message.txt"), text.ToString());
            return SUCCESS_SUCCESS;
        }

        private static string Addresses(MapiMessage message, int recipClass)
        {
            var list = new List<string>();
            foreach (MapiRecipient r in message.Recipients)
            {
                if (r.RecipClass == recipClass)
                    list.Add(r.Address);
            }
            return string.Join(", ", list.ToArray());
        }
    }
}
