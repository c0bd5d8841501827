/*
 * Represents a connectable server built from an XML definition. The constructor reads the host,
 * port, component name and encryption settings. It then attaches a ServerState that a static cache
 * shares by m_Name, so all instances with the same name see one connection status and one set of
 * information. Connect checks that shared status under a lock: when it is Connected, it applies
 * file-system settings through Initialize, and otherwise it builds a connection definition through
 * PrepareForConnection. Cancel turns a Pending status into Canceled, and FlushStateCache empties
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        public class StoredProcessServer : Connectable
        {
            #region Member declarations
            // Server-specific configuration members
            private string m_ServerComponentName;
            private string m_HostName;
            private string m_Port;
            /// <summary>
            /// Set only by Initialize, to "$" or "." depending on the shared file system; null
            /// before that.
            /// </summary>
            private string m_FolderRoot;
            private Server.eEncryptLevel m_EncryptLevel;
            private string m_EncryptAlgorithm;

            // All aspects of server state are kept here
            private ServerState m_ServerState;

            // State cache
            private static Dictionary<string, ServerState> s_StateCache = new Dictionary<string, ServerState>();
            #endregion

            #region Construction/init
            protected StoredProcessServer()
                :
                base()
            {
            }

            /// <summary>
            /// ServerComponentName, HostName and Port are read without a null check, so an empty
            /// element of these throws and is reported as an XMLParse error.
            /// </summary>
            internal StoredProcessServer(string xmlStr, Base parent)
                :
                base(xmlStr, parent, eNodeType.Tree)
            {
                // Holds the element being read, so that the error can name the field that failed.
                string failedField = null;

                // Server-specific members
                try
                {
                    XmlNodeList nl = m_XML.LastChild.ChildNodes;

                    foreach (XmlNode node in nl)
                    {
                        failedField = node.Name;
                        switch (node.Name)
                        {
                            case "ServerComponentName":
                                m_ServerComponentName = node.FirstChild.Value;
                                break;
                            case "HostName":
                                m_HostName = node.FirstChild.Value;
                                break;
                            case "Port":
                                m_Port = node.FirstChild.Value;
                                break;
                            case "EncryptLevel":
                                if (node.FirstChild != null)
                                {
                                    // Matching ignores case; "all" is a synonym of "everything",
                                    // and any unrecognized text falls back to None, as an empty
                                    // element does below.
                                    switch (node.FirstChild.Value.ToLower())
                                    {
                                        case "everything":
                                        case "all":
                                            m_EncryptLevel = Server.eEncryptLevel.Everything;
                                            break;
                                        case "credentials":
                                            m_EncryptLevel = Server.eEncryptLevel.Credentials;
                                            break;
                                        case "none":
                                        default:
                                            m_EncryptLevel = Server.eEncryptLevel.None;
                                            break;
                                    }
                                }
                                else
                                {
                                    m_EncryptLevel = Server.eEncryptLevel.None;
                                }
                                break;
                            case "EncryptAlgorithm":
                                if (node.FirstChild != null)
                                {
                                    m_EncryptAlgorithm = node.FirstChild.Value;
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Wraps the original exception and records the whole XML string and the
                    // failing field name in Data.
                    SDSException x = new SDSException(eErrorCode.XMLParse, e);
                    x.Data["xmlStr"] = xmlStr;
                    x.Data["fieldName"] = failedField;
					throw x;
				}

				// Link the state to the existing state object of the same name.
				// If this is the first instance, register the state object.
				if (s_StateCache.ContainsKey(m_Name))
				{
					// For example, two definitions both named "SP1" end up with one ServerState,
					// so connecting through either is visible through the other.
					m_ServerState = s_StateCache[m_Name];
				}
				else
				{
					m_ServerState = new ServerState();
					s_StateCache[m_Name] = m_ServerState;
				}
				m_XML = null;
            }
            #endregion

            #region API
            /// <summary>
            /// Locks this instance only, so concurrent calls on one object are serialized, but two
            /// instances sharing a ServerState each take their own lock.
            /// </summary>
            public void Connect()
            {
                Server.ConnectionInfo connInfo = new Server.ConnectionInfo();

                // This can be called multiple times, but we only want to connect on the first one
                lock (this)
                {
                    if (m_ServerState.ConnectStatus == ConnectionState.eConnectStatus.Connected)
                    {
                        // Already connected: only refresh the case rule and the folder root from
                        // the shared file-system value.
                        Initialize();
                        return;
                    }
                    // The prepared definition comes back through connInfo; a false result is
                    // reported as a user cancel.
                    if (!PrepareForConnection(out connInfo))
                    {
                        throw new SDSException(eErrorCode.UserCancel, "Canceled by user");
                    }
                }
            }

            public void Cancel()
            {
                // Only a Pending connection can be canceled; any other status is left unchanged.
                if (m_ServerState.ConnectStatus == ConnectionState.eConnectStatus.Pending)
                {
                    m_ServerState.ConnectStatus = ConnectionState.eConnectStatus.Canceled;
                }
            }

            /// <summary>
            /// Clears the registry only; instances already built keep their ServerState, while
            /// instances built later under the same name get a new one.
            /// </summary>
            internal static void FlushStateCache()
            {
                s_StateCache.Clear();
            }
            #endregion

            #region Properties
            public string HostName
            {
                get { return (m_HostName); }
                set { m_HostName = value; }
            }
            public string Port
            {
                get { return (m_Port); }
                set { m_Port = value; }
            }
            public bool IsConnected
            {
                get { return (m_ServerState.IsConnected); }
            }
			public bool IsPending
			{
				get { return (false); }
			}

			public Folder Folder
			{
				get { return null; }
			}

            internal GARRETRAFileService FileService
            {
                get { return(null); }
            }
            internal string FolderRoot
            {
                get { return (m_FolderRoot); }
            }
            #endregion

            #region Helpers
            private bool PrepareForConnection(out Server.ConnectionInfo connInfo)
            {
                connInfo = new Server.ConnectionInfo();
                connInfo.serverDef = new GARRETRAObjectManager.ServerDefClass();
                connInfo.serverDef.ServiceName = "";
                connInfo.serverDef.ClassIdentifier = "15931E31-667F-11D5-8804-00C04F35AC8C";
                connInfo.serverDef.Protocol = GARRETRAObjectManager.Protocols.ProtocolBridge;
                connInfo.serverDef.MachineDNSName = m_HostName;
                // Convert.ToInt32 returns 0 for a null port and throws FormatException for text
                // that is not a number, such as "80a".
                connInfo.serverDef.Port = Convert.ToInt32(m_Port);
                connInfo.serverDef.BridgeEncryptionLevel = (GARRETRAObjectManager.EncryptionLevels)m_EncryptLevel;
                // A missing algorithm is sent as an empty string, not null.
                connInfo.serverDef.BridgeEncryptionAlgorithm = m_EncryptAlgorithm != null ? m_EncryptAlgorithm : "";
                connInfo.serverDef.Name = m_ServerComponentName;
                connInfo.serverDef.LogicalName = m_Name;
                // When m_LoginMode is IWA, the bridge is given the "Negotiate" security package;
                // other modes leave it unset.
                if (m_LoginMode == eLoginMode.IWA)
				{
					connInfo.serverDef.BridgeSecurityPackage = "Negotiate";
				}
				return (true);
            }

            #region Post-connect
            /// <summary>
            /// Unix is case-sensitive with root "$", Windows ignores case with root "$", and MVS
            /// ignores case with root "."; any other value leaves both fields unchanged.
            /// </summary>
            private void Initialize()
            {
                switch (m_ServerState.FileSystem)
                {
                    case Server.eFileSystem.Unix:
                        m_fIgnoreCase = false;
                        m_FolderRoot = "$";
                        break;
					case Server.eFileSystem.Windows:
						m_fIgnoreCase = true;
						m_FolderRoot = "$";
						break;
                    case Server.eFileSystem.MVS:
                        m_fIgnoreCase = true;
                        m_FolderRoot = ".";
                        break;
                }
            }
            #endregion
            #endregion
        }
    }
}
