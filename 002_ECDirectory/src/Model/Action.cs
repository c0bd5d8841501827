/*
 * Represents an action, a feature or task identified by a ProgID, read from directory XML. It also
 * keeps a process-wide map from ProgID to an allowed flag, which every parsed Action writes into.
 * All static state sits behind one lock: the first Action constructed creates the map and switches
 * authorization on, and Clear returns everything to the uninitialized state. IsAuthorized answers
 * from that map, granting any ProgID when authorization is off or the ProgID was never seen. ToXML
 * and Update write the action's descriptive fields back through the broker.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using log4net;
using System.Reflection;

namespace GARRETRA.EC.Directory.Model
{
    public class Action : Base
	{
        /// <summary>
        /// Guards s_AuthMap and s_Status; every static accessor and the parsing constructor take
        /// it.
        /// </summary>
        static private object s_SyncRoot = new object();

        /// <summary>
        /// Stays Uninitialized until an Action is parsed; Init does nothing, so
        /// AuthorizationEnabled reports false until then.
        /// </summary>
        static private eState s_Status = eState.Uninitialized;

		public enum eProgID
		{
			OpenSourceLocalComputer =0,
			OpenSourceServerFiles =1,
			OpenSourceExchange =2,
			OpenSourceOLEDB =3,
			OpenSourceODBC =4,
			OpenSourceServerOLAP =5,
			SaveSourceLocalComputer =6,
			SaveSourceServerFiles =7,
			CopyPasteServerContent =8,
			CreateModifyAdvanceQuery =9,
			CreateModifyStoredProcess =10,
			CreateModifyScheduledProject =11,
			CreateModifyQueryJoinCapability =12,
			AllowPublishing =13,
			CreateModifyDistributeEmailRecipient =14,
			ModifyProjectServer =15,
			ModifyOutputData =16,
			ModifyOptionsSecurity =17,
			ModifyOptionsEmail =18,
			CreateModifyGARRETRAProgram =19,
			ModifyOptions =20,
			ModifyOptionsPerformance =21,
			ModifyTaskCustomCode =22,
			AccessGARRETRATechnicalSupport =23,
			ModifyStyles =24,
			UseEGExplorer =25,
			AccessUnregisteredCustomTasks =26,
			AccessProjectMaintenance =27,
			CreateModifyAppendTables =28,
			EditDataSets =29,
			SaveToGARRETRAFolder = 30,
			AnalyzeProgramForFlow = 31,
			AnalyzeProgramForGrid = 32,
		};

		public enum eType { Feature, Task };

        private enum eState { Uninitialized, Enabled, Disabled };

        internal Action()
		{}

        /// <summary>
        /// The nested lock taken by AuthorizationEnabled is fine because the lock is re-entrant.
        /// Example: before any Action is parsed every ProgID returns true; after parsing ProgID X
        /// with Authorized false, X (in any letter case) returns false while an unseen Y still
        /// returns true.
        /// </summary>
        internal static bool IsAuthorized(string progID)
        {
            lock (s_SyncRoot)
            {
                if (!AuthorizationEnabled)
                    return true;

                if (s_AuthMap.ContainsKey(progID))
                    return s_AuthMap[progID];
                else // actions that are not in the map are authorized by default
                    return true; 
            }
        }

        /// <summary>
        /// Looks up the enum member's name, e.g. EditDataSets looks up "EditDataSets".
        /// </summary>
        internal static bool IsAuthorized(eProgID progID)
        {
            return IsAuthorized(progID.ToString());
        }
 
        /// <summary>
        /// Null before the first Action and after Clear; keys compare ignoring case.
        /// </summary>
        static private Dictionary<string, bool> s_AuthMap;

        /// <summary>
        /// The base constructor has already loaded the XML into m_XML and read the shared fields;
        /// this reads the action-specific children of the same last element.
        /// </summary>
        internal Action(string xmlStr, Base parent)
			: base(xmlStr, parent, eNodeType.Leaf)
		{
            lock (s_SyncRoot) 
            {
                // set the static auth map
                if (s_AuthMap == null)
                {         
                    s_AuthMap = new Dictionary<string, bool>(StringComparer.CurrentCultureIgnoreCase);
                    s_Status = eState.Enabled;
                }

                // set and initialize fields
			    bool fAuthorized = false;
			    // Tracks the element being read so a parse failure can report which field broke.
			    string fieldName = null;

			    try
			    {
				    XmlNodeList fields = m_XML.LastChild.ChildNodes;

				    foreach (XmlNode node in fields)
				    {
					    fieldName = node.Name;

					    switch (fieldName)
					    {
						    case "ProgID":
							    this.ProgID = node.FirstChild.Value;
							    break;

						    case "Type":
							    // The text must name an eType member, matched ignoring case;
							    // anything else throws and is wrapped below.
							    this.ActionType = (eType) Enum.Parse(typeof(eType), node.FirstChild.Value, true);							    
							    break;

                                case "Authorized":
                                    // Without an Authorized element the flag stays false, so that
                                    // ProgID is denied once authorization is on.
                                    fAuthorized = Convert.ToBoolean(node.FirstChild.Value);
								    break;

						    case "Category":
							    this.Category = node.FirstChild.Value;
							    break;
					    }
				    }
			    }
			    catch (Exception x)
			    {
				    // Any failure, including an element with no text child, is rethrown as an
				    // XMLParse error carrying the raw XML and the failing field name.
				    SDSException e = new SDSException(eErrorCode.XMLParse, x);
				    e.Data["xmlStr"] = xmlStr;
				    e.Data["fieldName"] = fieldName;
				    throw e;
			    }

                if (String.IsNullOrEmpty(this.ProgID))
                {
                    s_Logger.Warn(String.Format("Null or empty progID for Action {0}", this.m_Name));
                }
                else
                {
                    // A ProgID seen again overwrites the earlier flag, so the last parsed Action
                    // decides for every instance sharing it.
                    s_AuthMap[this.ProgID] = fAuthorized;
                }
            }

			// done with XML
			m_XML = null;
		}
        
		public string ProgID
		{ get; private set; }

		public eType ActionType
		{ get; private set; }

        /// <summary>
        /// Reads the shared map rather than this instance's own parsed flag.
        /// </summary>
        public bool Authorized
        { get { return IsAuthorized(this.ProgID); } }

		public string Category
		{ get; private set; }

        static public bool AuthorizationEnabled
        {
            get
            {
                lock (s_SyncRoot)
                {
                    // Make sure we init before accessing the s_Status field
                    if (s_Status == eState.Uninitialized)
                        Init();

                    return s_Status == eState.Enabled;
                }
            }
        }

        static public Dictionary<string, bool> AllActions
        {
            get
            {
                lock (s_SyncRoot)
                {
                    // Make sure we init before accessing
                    if (s_Status == eState.Uninitialized)
                        Init();

                    // Hands out the live map rather than a copy; it is null while no Action has
                    // been parsed.
                    return s_AuthMap;
                }
            }
        }

        private static void Init()
        {
		}

        /// <summary>
        /// The next Action constructed rebuilds the map and switches authorization back on.
        /// </summary>
        static public void Clear()
        {
            lock (s_SyncRoot)
            {
                if (s_AuthMap != null)
                    s_AuthMap.Clear();
                s_AuthMap = null;
                s_Status = eState.Uninitialized;
            }
        }
        
        /// <summary>
        /// Authorized and Category are not written, so this output carries no authorization flag.
        /// </summary>
        public override string ToXML()
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xtw = new XmlTextWriter(sw);

            xtw.Formatting = Formatting.None;

            xtw.WriteStartElement("Action");
            xtw.WriteElementString("Name", m_Name);
            xtw.WriteElementString("Description", m_Description);
			xtw.WriteElementString("ProgID", ProgID);
			xtw.WriteElementString("Type", ActionType.ToString());

            if (m_ID != null)
                xtw.WriteElementString("ID", m_ID);

            xtw.WriteEndElement();

            return sw.ToString();
        }

        public override void Update()
        {
            // Sends the object under its runtime type, then runs the base Update, which does
            // nothing in Base.
            this.m_Broker.PutObject(this.GetType(), this.ToXML());
            base.Update();
        }

        private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
	
}
