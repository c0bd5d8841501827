/*
 * Holds the connection status and the descriptive information of one server, such as version,
 * operating system, user IDs, encoding and hardware model. Initialize sets the status to
 * Initialize and calls GetInfo. It then sets the status to Connected and resets the grid status to
 * None, logging the start and the end. The information getters throw InvalidOperationException
 * unless IsConnected is true. IsConnected also accepts the Initialize status, so these values can
 * be read while Initialize is still running. Disconnect only resets the main status, after which
 * the same getters throw again.
 */
using System;
using System.Text;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        partial class ServerState: ConnectionState
        {
            const double c_SupportedVersion = 9.2;

            /// <summary>
            /// One logger for the declaring type, used for the start and end messages of
            /// Initialize.
            /// </summary>
            private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger
                (System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

            #region Information/configuration members
            /// <summary>
            /// Server information fields; none of them has a setter here, so only code of this
            /// partial class can change them.
            /// </summary>
            private TimeSpan m_TimeOffset;
            private Server.eFileSystem m_FileSystem;
            private char m_Delimiter;
            private string m_TempPath;
            private string m_GARRETRAVersion;
            private string m_GARRETRAVersionLong;
            private string m_OSName;
            private string m_OSFamily;
            private string m_OSVersion;
            private string m_JobOrProcessID;
            private string m_ServerUserID;
            private string m_ClientUserID;
            private string m_ServicePackLevel;
            private string m_Encoding;
            private int m_CPUs;
            private string m_ModelName;
            private string m_ModelNumber;
            private string m_SerialNumber;
            #endregion

            /// <summary>
            /// Grid connection status, kept apart from the main status: Initialize resets it to
            /// None, the GridConnectStatus setter changes it, and Disconnect leaves it as it is.
            /// </summary>
            private eConnectStatus m_GridConnectStatus;
            
            internal ServerState()
                : base()
            {
            }

            /// <summary>
            /// Must run before any guarded information getter is used; a second call repeats the
            /// whole sequence, calling GetInfo again.
            /// </summary>
            internal void Initialize(GARRETRA.IWorkspace iWS)
            {
                s_Logger.Info("Server initialization started");
                // Set before GetInfo so that IsConnected is already true during that call; if
                // GetInfo throws, the lines below are skipped and the status stays Initialize,
                // which IsConnected still treats as connected.
                m_ConnectStatus = eConnectStatus.Initialize;

                GetInfo(iWS);

                m_ConnectStatus = eConnectStatus.Connected;
                // Each initialization starts with no grid connection, whatever the previous grid
                // status was.
                m_GridConnectStatus = eConnectStatus.None;
                s_Logger.Info("Initialization completed");
            }
            /// <summary>
            /// Only clears the main status; the stored information keeps its values but cannot be
            /// read through the guarded getters until the next Initialize.
            /// </summary>
            internal void Disconnect()
            {
                m_ConnectStatus = eConnectStatus.None;
            }

            #region Properties
            /// <summary>
            /// True for Connected and Initialize; every other status, including None after
            /// Disconnect, counts as not connected.
            /// </summary>
            internal bool IsConnected
            {
                get
                {
                    return ((m_ConnectStatus == eConnectStatus.Connected) ||
                        (m_ConnectStatus == eConnectStatus.Initialize));
                }
            }
            /// <summary>
            /// Unlike the information getters below, these plain properties return their fields
            /// whatever the connection status is.
            /// </summary>
            internal Server.eFileSystem FileSystem
            {
                get { return (m_FileSystem); }
            }
            internal TimeSpan TimeOffset
            {
                get { return (m_TimeOffset); }
            }
            internal char PathDelimiter
            {
                get { return (m_Delimiter); }
            }
            internal string TempPath
            {
                get { return (m_TempPath); }
            }
            internal eConnectStatus GridConnectStatus
            {
                get { return (m_GridConnectStatus); }
                set { m_GridConnectStatus = value; }
            }
            #endregion

            #region Information protocol
            /// <summary>
            /// Each getter in this region follows the same rule: throw InvalidOperationException
            /// when not connected, otherwise return the stored field, which is null if it was never
            /// set.
            /// </summary>
            internal string GARRETRAVersion
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_GARRETRAVersion;
                    }
                }
            }
            internal string GARRETRAVersionLong
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_GARRETRAVersionLong;
                    }
                }
            }
            internal string ServicePackLevel
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_ServicePackLevel;
                    }
                }
            }
            /// <summary>
            /// Returned as the stored string; nothing here turns it into a System.Text.Encoding
            /// object.
            /// </summary>
            internal string Encoding
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_Encoding;
                    }
                }
            }
            internal string OSName
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_OSName;
                    }
                }
            }
            internal string OSFamily
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_OSFamily;
                    }
                }
            }
            internal string OSVersion
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_OSVersion;
                    }
                }
            }
            internal string JobOrProcessID
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_JobOrProcessID;
                    }
                }
            }
            /// <summary>
            /// ServerUserID and ClientUserID are kept in separate fields, so the identity on the
            /// server can differ from the one on the client.
            /// </summary>
            internal string ServerUserID
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_ServerUserID;
                    }
                }
            }
            internal string ClientUserID
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_ClientUserID;
                    }
                }
            }
            internal string ModelName
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_ModelName;
                    }
                }
            }
            internal string ModelNumber
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_ModelNumber;
                    }
                }
            }
            internal string SerialNumber
            {
                get
                {
                    if (!IsConnected)
                    {
                        throw new InvalidOperationException("A server connection is required");
                    }
                    else
                    {
                        return m_SerialNumber;
                    }
                }
            }
            #endregion
        }
    }
}
