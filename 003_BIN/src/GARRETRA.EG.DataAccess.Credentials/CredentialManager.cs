/*
 * Resolves credentials in a fixed order. It checks the session cache first, then the user table
 * (only in PRIVATE mode), and otherwise raises the prompt event that suits the resource type. Both
 * caches are keyed by Resource.Key (for example, a File named "a.egp" gives "File:a.egp") and are
 * guarded by one lock. The lock is released before prompting, so handlers run unlocked.
 * Credentials given at a prompt are kept according to DefaultPersistMode, and in PRIVATE mode the
 * whole user table is rewritten to disk with passwords encrypted. Stored credentials are found
 * only after LoadUserTable has read the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using GARRETRA.EC.Utilities.Misc;
using GARRETRA.Shared;

namespace GARRETRA.EG.DataAccess.Credentials
{
    /// <summary>
    /// Hands out the credentials of servers, files and data sets: those seeded or given before in this session, those
    /// kept in the user's table (persist mode PRIVATE, passwords encrypted), and otherwise what the prompt handlers give.
    /// </summary>
    public static class CredentialManager
    {
        private static readonly object s_Sync = new object();
        /// <summary>
        /// Holds credentials of any kind, both seeded and given at prompts.
        /// </summary>
        private static readonly Dictionary<string, Credentials> s_Session = new Dictionary<string, Credentials>();
        /// <summary>
        /// Holds only user-name and password pairs.
        /// </summary>
        private static readonly Dictionary<string, UserPassCredentials> s_UserTable = new Dictionary<string, UserPassCredentials>();

        public static event PromptEventHandler Prompt;
        public static event DataSetPromptEventHandler DataSetPrompt;

        /// <summary>
        /// Unset, this is NONE, the first member, so prompted credentials are not kept.
        /// </summary>
        public static CredentialPersistMode DefaultPersistMode { get; set; }

        /// <summary>&lt;ApplicationData&gt;/SAS/EnterpriseGuide/6.1/UserCredentials.xml</summary>
        public static string UserTableFile
        {
            get { return Path.Combine(SharedEnvironment.ApplicationDataFolder, "UserCredentials.xml"); }
        }

        /// <summary>Credentials for the resource that later requests get without a prompt.</summary>
        public static void SeedCredentials(Resource resource, Credentials credentials)
        {
            lock (s_Sync)
            {
                // Replaces any earlier entry. Seeded credentials are returned in every persist
                // mode, because the session cache is checked before the mode.
                s_Session[resource.Key] = credentials;
            }
        }

        /// <summary>Reads the user's table of server credentials.</summary>
        public static void LoadUserTable()
        {
            lock (s_Sync)
            {
                // Cleared first, so a missing file leaves an empty table.
                s_UserTable.Clear();
                if (!System.IO.File.Exists(UserTableFile))
                {
                    return;
                }
                foreach (XElement entry in XElement.Load(UserTableFile).Elements("Resource"))
                {
                    // A key that appears twice keeps its last entry.
                    s_UserTable[(string)entry.Attribute("Key")] = new UserPassCredentials
                    {
                        UserName = (string)entry.Attribute("User"),
                        Password = GARRETRAEncryption.Decrypt((string)entry.Attribute("Password"))
                    };
                }
            }
        }

        /// <summary>The credentials of the resource; a prompt is raised when none are known.</summary>
        /// <exception cref="CredentialException">No handler gave credentials.</exception>
        public static Credentials GetCredentials(Resource resource)
        {
            lock (s_Sync)
            {
                Credentials known;
                if (s_Session.TryGetValue(resource.Key, out known))
                {
                    return known;
                }
                UserPassCredentials kept;
                // A loaded table is ignored unless the mode is PRIVATE.
                if (DefaultPersistMode == CredentialPersistMode.PRIVATE && s_UserTable.TryGetValue(resource.Key, out kept))
                {
                    return kept;
                }
            }

            PromptEventArgs e;
            // The lock has been released here, so a slow prompt does not block other lookups.
            if (resource.ResourceType == ResourceType.DataSet)
            {
                // Starts from empty data-set passwords with Retry false.
                var dataSetArgs = new DataSetPromptEventArgs(resource, new DataSetCredentials(), false);
                if (DataSetPrompt != null)
                {
                    DataSetPrompt(null, dataSetArgs);
                }
                else
                {
                    // With no handler, Credentials is set to null, which leads to the exception
                    // below.
                    dataSetArgs.Credentials = null;
                }
                e = dataSetArgs;
            }
            else
            {
                e = new PromptEventArgs(resource,
                    resource.ResourceType == ResourceType.File ? (Credentials)new PassCredentials() : new UserPassCredentials(), false);
                if (Prompt != null)
                {
                    Prompt(null, e);
                }
                else
                {
                    e.Credentials = null;
                }
            }

            if (e.Credentials == null)
            {
                // Also thrown when a handler refuses by setting Credentials to null.
                throw new CredentialException("No credentials were given for " + resource.ResourceName);
            }
            Keep(resource, e.Credentials);
            return e.Credentials;
        }

        private static void Keep(Resource resource, Credentials credentials)
        {
            lock (s_Sync)
            {
                // In NONE mode nothing is kept, so the next request prompts again.
                if (DefaultPersistMode == CredentialPersistMode.NONE)
                {
                    return;
                }
                s_Session[resource.Key] = credentials;
                var userPass = credentials as UserPassCredentials;
                // SessionOnly resources and credentials that are not user and password pairs stay
                // only in the session cache.
                if (DefaultPersistMode == CredentialPersistMode.PRIVATE && !resource.SessionOnly && userPass != null)
                {
                    s_UserTable[resource.Key] = userPass;
                    // The file is rebuilt from the whole table on each save, not appended to.
                    var table = new XElement("UserCredentials");
                    foreach (KeyValuePair<string, UserPassCredentials> entry in s_UserTable)
                    {
                        table.Add(new XElement("Resource", new XAttribute("Key", entry.Key),
                            new XAttribute("User", entry.Value.UserName ?? string.Empty),
                            new XAttribute("Password", GARRETRAEncryption.Encrypt(entry.Value.Password ?? string.Empty))));
                    }
                    // Creates the folder when it is missing, so Save does not fail on a first run.
                    Directory.CreateDirectory(SharedEnvironment.ApplicationDataFolder);
                    table.Save(UserTableFile);
                }
            }
        }
    }
}
