/*
 * Wraps an IOM workspace for its life. The constructor copies the server's name, time offset and
 * file system and the broker's object keeper, and starts empty log buffers. It subscribes to the
 * language service's SubmitComplete, so each finished submit's log is flushed into three parallel
 * lists. A stopped timer is created and a static workspace count is raised.
 * GetGARRETRASystemOption reads one option over an OLE DB connection bound to the workspace ID.
 * Dispose undoes the subscription, removes the workspace from the object keeper and closes it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.OleDb;
using System.Threading;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    public partial class GARRETRAWorkspace
    {
        /// <summary>
        /// Wraps a workspace the object factory created for the server.
        /// </summary>
        /// <param name="iWS">The IOM workspace.</param>
        /// <param name="priority">Pool priority of the workspace.</param>
        /// <param name="server">The server the workspace runs on.</param>
        internal GARRETRAWorkspace(IWorkspace iWS, ePriority priority, Server server)
        {
            m_iWS = iWS;
            m_Priority = priority;
            m_Name = server.Name;
            m_WSID = iWS.UniqueIdentifier;
            m_TimeOffset = server.TimeOffset;
            m_FileSystem = server.FileSystem;
            m_iObjectKeeper = server.Broker.ObjectKeeper;
            // Log lines are joined with CRLF.
            m_LineSeparator = "\r\n";

            m_ODSDestinations = new StringCollection();
            m_Log = new System.Text.StringBuilder();
            m_LineTypes = new List<LanguageServiceLineType>();
            m_LineCC = new List<LanguageServiceCarriageControl>();
            m_LogLines = new List<string>();

            // The log of a submit is collected when the submit completes: Submit resets the service right after.
            m_LS = (LanguageService_1_1)iWS.LanguageService;
            // Paired with the unsubscribe in Dispose; while subscribed, the language service holds
            // a reference to this instance.
            m_LS.SubmitComplete += OnSubmitComplete;

            m_TimerDelegate = new TimerCallback(OnTimer);
            // Infinite due time and period create the timer disabled, so OnTimer does not run yet.
            m_Timer = new System.Threading.Timer(m_TimerDelegate, null, Timeout.Infinite, Timeout.Infinite);

            // Interlocked keeps the shared count exact when workspaces are built on several
            // threads.
            Interlocked.Increment(ref s_Count);
        }

        /// <summary>
        /// The file service of the workspace.
        /// </summary>
        internal GARRETRA.IFileService IFileService
        {
            get { return m_iWS.FileService; }
        }

        /// <summary>
        /// Retrieves a system option of the workspace's session through the IOM data provider.
        /// </summary>
        internal static string GetGARRETRASystemOption(IWorkspace iWS, string name)
        {
            OleDbConnection conn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + iWS.UniqueIdentifier);
            string value = string.Empty;
            try
            {
                conn.Open();
                // The name is escaped before it goes inside the quoted literal. At most the first
                // row is read, and with no row the value stays empty.
                string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture, "select setting from sashelp.voption where optname='{0}'", EscapeSqlLiteral(name));
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                // CloseConnection closes conn when the reader closes. The outer finally still
                // closes conn if opening or the query fails first.
                OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                try
                {
                    if (dr.Read())
                    {
                        value = dr["setting"].ToString();
                    }
                }
                finally
                {
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                // Any failure is logged and swallowed, so the caller gets an empty string and
                // cannot tell a failed lookup from an empty setting.
                s_Logger.Warn("GetGARRETRASystemOption() - Cannot get system option", e);
            }
            finally
            {
                conn.Close();
            }
            return value;
        }

        private void OnSubmitComplete(int sasrc)
        {
            Array carriageControls, lineTypes, lines;
            // int.MaxValue asks for every pending line. The three arrays are parallel, so index i
            // of each describes the same line.
            m_LS.FlushLogLines(int.MaxValue, out carriageControls, out lineTypes, out lines);
            for (int i = 0; i < lines.Length; i++)
            {
                m_LineCC.Add((LanguageServiceCarriageControl)carriageControls.GetValue(i));
                m_LineTypes.Add((LanguageServiceLineType)lineTypes.GetValue(i));
                m_LogLines.Add((string)lines.GetValue(i));
            }
        }

        private void Dispose(bool disposing)
        {
            // A second call returns at once.
            if (m_fDisposed)
                return;

            m_fDisposed = true;
            // On the finalizer path (disposing false), only the flag is set and no other objects
            // are touched.
            if (!disposing)
                return;

            Status = eState.Terminating;
            m_Timer.Dispose();
            m_LS.SubmitComplete -= OnSubmitComplete;
            // The workspace leaves the object keeper before it is closed.
            SafeObjectKeeperRemoveObject(m_iWS);
            try
            {
                m_iWS.Close();
            }
            catch (Exception e)
            {
                // A failure to close is only logged, so Dispose does not throw.
                s_Logger.Info("Exception while closing the workspace", e);
            }
        }
    }
}
