using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities
{
    public static class SystemSettings
    {
        #region Constants

        // Setting constants.
        private const int c_5Seconds = 5;
        private const int c_30Seconds = 30;
        private const int c_5Minutes = 300;
        private const int c_30Minutes = 1800;
        private const int c_2Hours = 7200;

        // File name for serializing/deserializing
        private const string c_Filename = "SystemSettings.xml";

        #endregion

        #region Private Members

        private static ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static ReaderWriterLockSlim s_Lock = new ReaderWriterLockSlim();
        private static Dictionary<string, Setting> s_Settings = new Dictionary<string, Setting>(StringComparer.OrdinalIgnoreCase)
        {
            {"Session.Timeout",                  new Setting(86400, 60, 604800) },      //    ECDIDLE timeout in seconds (default 1x24 hr, min 1 min, max 7 day)
            {"Execution.UserJobLimit",           new Setting(10, 1, 100) },             //    Max number of running programs per user, after that it has to wait (min 1, max 100)
            {"Directory.WSLongLife",             new Setting(c_2Hours, 5, 86400) },     //    Hold life for work spaces with pstore (default = 2hr)
            {"Directory.WSLongLifeCount",        new Setting(12, 1, 100) },             //    Max number of persistent workspaces in the pool. If overflown, its lifetime will be cut down to ShortLife-second (default = 12)
            {"Directory.WSShortLife",            new Setting(c_5Minutes, 5, 86400) },   //    Hold life for work spaces without persitent store (default = 5 min)
            {"Directory.WSShortLifeCount",       new Setting(0, 0, 100) },              //    Max number of non-persistent workspaces in the pool. If overflown, its lifetime will be cut down to LongLife-second (default = 0)
            {"Directory.WSPoolSize",             new Setting(12, 1, 100) },             //    Maximum number of workspaces in the pool. If overflown, the least recent used workspace is destroyed (default = 12)
            {"Directory.WSLowLimit",             new Setting(2, 1, 100) },              //    Maximum number of queued low-priority programs (default = 2)
            {"Directory.WSNormalLimit",          new Setting(8, 1, 100) },              //    Maximum number of queued normal-priority programs (default = 8)
            {"Directory.WorkspaceTestTimeout",   new Setting(60000, -1, 2147483646) },  //    Timeout in milliseconds to test the workspace before handoff -- -1 for no timeout
            {"Session.MaxUsers",                 new Setting(100, 1, 10000)},           //    Maximum number of user sessions allowed by WIP
            {"Directory.DefaultServer",          new Setting("GARRETRAApp")},                // Default GARRETRA server name alias (path symbol).  Can be ServerName, or $GARRETRAApp etc. 
                                                                                        // Can only change this one if it exists in the GARRETRA metadata.
            {"Directory.SharedFolder",           new Setting("/Shared Data/Compass(Folder)")}, // Where to automatically connect to WIP_CONNECTION_DATA. Metapath.
                                                                                        // Must include whole path or it must be resolvable.
            {"Directory.DAVURI",                 new Setting("http://contentserver.example/ContentRoot")}, // Correct HTTP URI for content server
            {"Directory.FileURI",                new Setting(@"//contentserver.example/ContentRoot")}, // Correct UNC URI for content server
			{"Session.ConnectNotify",            new Setting(true) },                   // TRUE to send a "Workspace Connection" notification at off-hours when a user's session is nearing expiration.
            {"Directory.SuppressAppName",        new Setting(false) },                  // TRUE to suppress sending the App Name to the Connector, for compatibility with IOMs prior to 14.1.
            {"Directory.Version5Pooling",        new Setting(false) },                  // TRUE to use V5 workspace pooling rules instead of the new V6 rules.
            {"Directory.AllowMissingLibrefs",    new Setting(true) },                   // TRUE to allow missing librefs on connect, FALSE to not allow
            {"Execution.Priority",               new Setting("Normal", new string[] { "Low", "Normal", "High" }) }, // WIP service priority level (Low, Normal, High)
            {"Directory.ContentService",         new Setting("DAV", new string[] { "DAV", "File", "WIP" }) }, //    Which content service will be used by ECD Engine to read/write from server.
            {"Session.ValidVarName",             new Setting("ANY", new string[] { "V7", "UPCASE", "ANY", "SERVER" }) }, // Controls VALIDVARNAME option setting in GARRETRA Sessions
            {"Session.ValidMemName",             new Setting("EXTEND", new string[] { "COMPATIBLE", "EXTEND", "SERVER" }) }, // Controls VALIDMEMBER option setting in GARRETRA Sessions

        };

        #endregion

        static SystemSettings()
        {
            // Try to load the system settings, if not exist, save default values.
            try
            {
                string sPath = System.IO.Path.Combine(Util.SystemFolder, c_Filename);
                if (File.Exists(sPath))
                {
                    var xml = File.ReadAllText(sPath);
                    XDocument doc = XDocument.Load(new StringReader(xml));

                    foreach (var root in doc.Elements("SystemSettings").Elements())
                    {
                        foreach (var setting in root.Elements())
                        {
                            string name = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", root.Name, setting.Name);
                            try
                            {
                                Set(name, setting.Value);
                            }
                            catch (Exception ex)
                            {
                                s_Logger.ErrorFormat("Invalid setting name [{0}] or value [{1}] found in {2}.", name, setting.Value, c_Filename);
                                s_Logger.ErrorFormat("  {0}", ex.Message);
                            }
                        }
                    }

                }
                else
                {
                    Save();
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("Exception while initializing SystemSettings.", ex);
            }
        }

        public static string Get(string name)
        {
            s_Lock.EnterReadLock();
            try
            {
                if (!s_Settings.ContainsKey(name))
                    throw new ArgumentException("Setting does not exist.", "name");
                return s_Settings[name].Value;
            }
            finally
            {
                // Ensure the ReaderWriterLock is exited.
                s_Lock.ExitReadLock();
            }
        }

        public static void Set(string name, object value)
        {
            s_Lock.EnterWriteLock();
            try
            {
                if (!s_Settings.ContainsKey(name))
                    throw new ArgumentException("Setting does not exist.", "name");

                Setting s = s_Settings[name];
                switch (s.Type)
                {
                    case Setting.eType.Numeric:
                        {
                            int i = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                            if ((i < s.Min) || (i > s.Max))
                                throw new ArgumentException("Value is out of range.", name);

                            s.Value = value.ToString();
                            break;
                        }
                    case Setting.eType.Character:
                        {
                            if (value == null)
                                throw new ArgumentNullException("value", "Value cannot be null.");

                            s.Value = value.ToString();
                            break;
                        }
                    case Setting.eType.Boolean:
                        {
                            bool b;
                            if (!Boolean.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), out b))
                                throw new ArgumentNullException("value", "Value must be true or false.");

                            s.Value = b.ToString();
                            break;
                        }
                    case Setting.eType.Enumeration:
                        {
                            var query = from string enumeration in s.Allowed
                                        where value.ToString().ToUpperInvariant() == enumeration.ToUpperInvariant()
                                        select enumeration;

                            string val = query.FirstOrDefault();
                            if (val == null)
                            {
                                string vals = "";
                                foreach (string type in s.Allowed)
                                {
                                    vals = String.Format(CultureInfo.InvariantCulture, "{0}, {1}", vals, type);
                                }

                                throw new ArgumentNullException("value", String.Format(CultureInfo.InvariantCulture, "Value must be one of [{0}].", vals.TrimStart(new char[] { ' ', ',' }) ));
                            }

                            s.Value = val;
                            break;
                        }
                }

                s_Settings[name] = s;


            }
            finally
            {
                // Ensure the ReaderWriterLock is exited.
                s_Lock.ExitWriteLock();
            }
        }

        public static void Reset(string name)
        {
            if (!s_Settings.ContainsKey(name))
                throw new ArgumentException("Setting does not exist.", "name");

            try
            {
                // Enter the write lock.
                s_Lock.EnterWriteLock();

                Setting s = s_Settings[name];
                s.Value = s.Default;
                s_Settings[name] = s;
            }
            finally
            {
                // Ensure the ReaderWriterLock is exited.
                s_Lock.ExitWriteLock();
            }
        }

        public static void Reset()
        {
            try
            {
                // Enter the write lock.
                s_Lock.EnterWriteLock();

                Setting s;
                foreach (string name in s_Settings.Keys.ToList())
                {
                    s = s_Settings[name];
                    s.Value = s.Default;
                    s_Settings[name] = s;
                }
            }
            finally
            {
                // Ensure the ReaderWriterLock is exited.
                s_Lock.ExitWriteLock();
            }
        }

        public static void Save()
        {
            string path = System.IO.Path.Combine(Util.SystemFolder, c_Filename);

            // Enter the read lock only.
            s_Lock.EnterReadLock();
            try
            {
                var query = from kvp in s_Settings.Cast<KeyValuePair<string, Setting>>()
                            group kvp by kvp.Key.Substring(0, kvp.Key.IndexOf('.')) into g
                            orderby g.Key
                            select g;

                XDocument doc = new XDocument(new XDeclaration("1.0","utf-8","yes"),
                                    new XComment(" ************************************************"),
                                    new XComment(" * System settings for ECD Engine  \t\t\t\t V1.0 *"),
                                    new XComment(" * Note: all time values are in seconds         *"),
                                    new XComment(" ************************************************"),
                                    new XElement("SystemSettings"));

                foreach (var group in query)
                {
                    XElement groupElement = new XElement(group.Key);
                    doc.Element("SystemSettings").Add(groupElement);

                    foreach (KeyValuePair<string, Setting> kvp in group)
                    {
                        doc.Element("SystemSettings").Element(groupElement.Name).Add(
                                new XComment(String.Format(CultureInfo.InvariantCulture, " {0} ", GetSettingString(kvp.Value))),
                                new XElement(kvp.Key.Substring(kvp.Key.IndexOf('.') + 1), kvp.Value.Value),
                                new XComment("                                  "));
                    }
                }

                File.WriteAllText(path, doc.ToString());
            }
            finally
            {
                // Ensure the ReaderWriterLock is exited.
                s_Lock.ExitReadLock();
            }
        }


        private static string GetSettingString(Setting setting)
        {
            string values;

            switch (setting.Type)
            {
                case Setting.eType.Numeric:
                    return String.Format(CultureInfo.InvariantCulture, "{0}: min={1} max={2} default={3}", setting.Type, setting.Min, setting.Max, setting.Default);

                case Setting.eType.Boolean:
                case Setting.eType.Character:
                    return String.Format(CultureInfo.InvariantCulture, "{0}: default={1}", setting.Type, setting.Default);

                case Setting.eType.Enumeration:

                    values = "";
                    foreach (string type in setting.Allowed)
                    {
                        values = String.Format(CultureInfo.InvariantCulture, "{0}, {1}", values, type);
                    }

                    return String.Format(CultureInfo.InvariantCulture, "{0}: allowed=[{1}] default={2}", setting.Type, values.Trim(new char[] { ' ', ',' }), setting.Default);
                default:
                    throw new InvalidOperationException("Unsupported Setting type");
            }
        }



        /// <summary>Gets or sets the server VALIDVARNAME option which controls GARRETRA Variable syntax.</summary>
        /// <value>The server VALIDVARNAME option.</value>
        public static string ValidVarNameOptionOnServer
        {
            get;
            set;
        }

        /// <summary>Gets or sets the server VALIDMEMBER option which controls GARRETRA member name syntax.</summary>
        /// <value>The server VALIDMEMBER option.</value>
        public static string ValidMemNameOptionOnServer
        {
            get;
            set;
        }

    }


    internal struct Setting
    {
        internal enum eType
        {
            Boolean = 0,
            Character = 1,
            Enumeration = 2,
            Numeric = 3
        };

        internal Setting(bool value) : this() // boolean type setting
        {
            this.Type = eType.Boolean;
            this.Default = this.Value = value.ToString();
        }

        internal Setting(string value) : this() // character type setting
        {
            this.Type = eType.Character;
            this.Default = this.Value = value;
        }

        internal Setting(int value, int min, int max) : this() // numeric type setting
        {
            this.Type = eType.Numeric;
            this.Min = min;
            this.Max = max;
            this.Default = this.Value = value.ToString(CultureInfo.InvariantCulture);
        }

        internal Setting(string value, string[] allowed) : this() // enumeration type setting
        {
            this.Type = eType.Enumeration;
            this.Allowed = allowed;
            this.Default = this.Value = value;
        }

        internal eType Type { get; private set; }

        internal int Min { get; private set; }
        internal int Max { get; private set; }
        internal string[] Allowed { get; private set; }

        internal string Default { get; private set; }

        internal string Value { get; set; }
    }
}
