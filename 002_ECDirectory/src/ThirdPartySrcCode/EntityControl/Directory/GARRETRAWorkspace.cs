/*
 * A pooled, disposable server workspace. Code submitted through the language service leaves its
 * log in three parallel lists; GetLog turns them into one text and then empties them. Destinations
 * opened for ODS output are counted, and when the last one closes OutputComplete fires with the
 * output path. Setting Status to Idle arms a one-shot timer, and when it fires the workspace marks
 * itself Expired and raises Expired. Helpers read macro values and system options, set naming
 * options, and list plain files in a directory.
 */
using System;
using System.Globalization;
using System.Text;
using System.IO;
using System.Collections.Specialized;
using System.Data;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Data.OleDb;
using System.Reflection;
using System.Collections.Generic;
using GARRETRA.EC.Utilities;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
    #region GARRETRAWorkspace

    public partial class GARRETRAWorkspace : GARRETRA.EC.Utilities.IPoolable, System.IDisposable
    {
        #region Constants

        /// <summary>
        /// 300000 ms is 5 minutes, the default idle time before the expiry timer fires.
        /// </summary>
        private const int c_DefaultLifetime = 300000; // 5 minutes

        #endregion

        #region Constructors

        /// <summary>
        /// The local log buffers are cleared and line numbering reset before the code is sent; the
        /// language service is reset after the submit returns.
        /// </summary>
        public void Submit(string garretraCode)
        {
            ClearLog();
            m_LS.ResetLogLineNumbers();
            m_LS.FlushLogPerStep = false;
            m_iWS.LanguageService.Submit(garretraCode);
            s_Logger.Info("Code submitted to server - use debug level to view");
            // The full code is written only at debug level, while info gets a one-line notice.
            s_Logger.Debug("  " + garretraCode);
            m_LS.Reset();
        }

        public void Cancel()
        {
            m_LS.Cancel();
        }

        public void ClearLog()
        {
            m_LineCC.Clear();
            m_LineTypes.Clear();
            m_LogLines.Clear();
            m_Log.Clear();
        }
        /// <summary>
        /// Each buffered line becomes its type character, its carriage-control character, the text
        /// without CR/LF, and then the separator. For example, an error line with new-page control
        /// and text "Oops\r\n" becomes "e1Oops". The three lists are read by the index of
        /// m_LineTypes.
        /// </summary>
        public string GetLog()
        {
            try
            {
                for (int i = 0; i < m_LineTypes.Count; i++)
                {
                    m_Log.Append(GetLineTypeChar(m_LineTypes[i]));
                    m_Log.Append(GetCarriageControlChar(m_LineCC[i]));
                    m_Log.Append(RemoveLineBreaks(m_LogLines[i]));
                    m_Log.Append(m_LineSeparator);
                }
                return m_Log.ToString();
            }
            finally
            {
                // Clearing in finally means each call consumes the buffered lines, so a second
                // call returns empty text.
                ClearLog();
            }
        }

        #endregion

        #region Implementation
        
        public string ParentWorkspaceID { get { return m_SharedWorkspaceID; } internal set { m_SharedWorkspaceID = value; } }
        
        public string Name { get { return m_Name; } }

        public string ODSPath { get { return m_ODSPath; } }

        public GARRETRA.DataService DataService
        {
            get { return m_iWS.DataService; }
        }

        public GARRETRAFileService FileService
        {
            get
            {
                if (m_FileService == null)
                    m_FileService = new GARRETRAFileService(IFileService, m_FileSystem, m_TimeOffset);
                return m_FileService;
            }
        }
        
        public IWorkspace Workspace
        {
            get { return m_iWS; }
        }

        public ePriority Priority
        {
            get { return m_Priority; }
            set { m_Priority = value; }
        }
        
        public eState Status
        {
            get { return m_Status; }
            // Runs under the static write lock, which is shared by every instance.
            set
            {
                s_Lock.EnterWriteLock();
                m_Status = value;
                switch (m_Status)
                {
                    // Idle starts a single firing after m_Lifetime ms, because the period is
                    // Infinite. Active and Terminating stop the timer, and other states such as
                    // Expired leave it unchanged.
                    case eState.Idle: m_Timer.Change(m_Lifetime, Timeout.Infinite); break;
                    case eState.Active:
                    case eState.Terminating: m_Timer.Change(Timeout.Infinite, Timeout.Infinite); break;
                    default: break;
                }
                s_Lock.ExitWriteLock();
            }
        }

        public int Lifetime
        {
            get { return m_Lifetime; }
            // A new value takes effect the next time Status is set to Idle.
            set { m_Lifetime = value; }
        }
        
        public string ID { get { return m_WSID; } set { m_WSID = value; } }


        #endregion

        #region IDisposable Members
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Implementation
        /// <summary>
        /// The attribute lets the catch handle corrupted-state exceptions from the COM call on .NET
        /// Framework; every failure is logged at info level and swallowed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private void SafeObjectKeeperRemoveObject(object o)
        {
            try
            {
                m_iObjectKeeper.RemoveObject(o);
            }
            catch (Exception e)
            {
                s_Logger.Info("Exception while calling ObjectKeeper.RemoveObject", e);
            }
        }

        /// <summary>
        /// Normal lines map to 'd', and any unlisted type maps to a space.
        /// </summary>
        private static char GetLineTypeChar(LanguageServiceLineType val)
        {
            char lt = ' ';

            switch (val)
            {
                case LanguageServiceLineType.LanguageServiceLineTypeByline:
                    lt = 'b';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeError:
                    lt = 'e';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeFootnote:
                    lt = 'f';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeHilighted:
                    lt = 'h';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeMessage:
                    lt = 'm';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeNormal:
                    lt = 'd';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeNote:
                    lt = 'n';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeSource:
                    lt = 's';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeTitle:
                    lt = 't';
                    break;
                case LanguageServiceLineType.LanguageServiceLineTypeWarning:
                    lt = 'w';
                    break;
                default:
                    break;
            }
            return lt;
        }

        /// <summary>
        /// Unlisted carriage-control values map to a space.
        /// </summary>
        private static char GetCarriageControlChar(LanguageServiceCarriageControl val)
        {
            char lc = ' ';
            switch (val)
            {
                case LanguageServiceCarriageControl.LanguageServiceCarriageControlNewPage:
                    lc = '1';
                    break;
                case LanguageServiceCarriageControl.LanguageServiceCarriageControlOverPrint:
                    lc = '+';
                    break;
                case LanguageServiceCarriageControl.LanguageServiceCarriageControlSkipLine:
                    lc = '0';
                    break;
                case LanguageServiceCarriageControl.LanguageServiceCarriageControlExtension:
                    lc = '-';
                    break;
                default:
                    break;
            }
            return lc;
        }

        private static string RemoveLineBreaks(string line)
        {
            // Removing CR and LF keeps each entry on a single line of the GetLog output.
            line = line.Replace("\r", "");
            line = line.Replace("\n", "");
            return line;
        }

        private static string EscapeSqlLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

        #region Events

        public event EventHandler<EventArgs> OutputComplete;

        public event EventHandler<EventArgs> Expired;
        
        /// <summary>
        /// StringCollection keeps duplicates, so a destination opened twice needs two closes.
        /// </summary>
        void OnODSFileOpen(string dest, string destSubType, Int16 streamType, string path)
        {
            m_ODSDestinations.Add(dest);
        }

        /// <summary>
        /// Closes for unknown destinations are ignored. m_ODSPath is set only when the count
        /// reaches zero and a handler is attached.
        /// </summary>
        void OnODSFileClose(string dest, string destSubType, Int16 streamType, string path)
        {
            if (m_ODSDestinations.Contains(dest))
            {
                m_ODSDestinations.Remove(dest);
                if (m_ODSDestinations.Count == 0 && OutputComplete != null)
                {
                    m_ODSPath = path;
                    OutputComplete(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Setting Expired takes the write lock but leaves the timer
        /// untouched, since Expired hits the default case.
        /// </summary>
        private void OnTimer(Object state)
        {
            Status = eState.Expired;
            if (Expired != null)
            {
                Expired(this, EventArgs.Empty);
            }
        }
        #endregion

        #region Data

        /// <summary>
        /// One lock for all instances, so Status changes on different workspaces are serialized.
        /// </summary>
        private static ReaderWriterLockSlim s_Lock = new ReaderWriterLockSlim();
        private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string m_SharedWorkspaceID = null;

        private bool m_fDisposed;
        private String m_Name = null;
        private String m_ODSPath = null;  // Path to the ODS output files when done (until ODS is issued again)

        private string m_WSID;
        private TimeSpan m_TimeOffset;
        private Server.eFileSystem m_FileSystem;
        private GARRETRAFileService m_FileService;
        private GARRETRAObjectManager.ObjectKeeper m_iObjectKeeper = null;
        private IWorkspace m_iWS = null;
        private LanguageService_1_1 m_LS = null;
        private ODS_1_1 m_ODS;
        private System.Threading.Timer m_Timer;
        private System.Threading.TimerCallback m_TimerDelegate;

        private ePriority m_Priority;
        private string m_LineSeparator = null;
        private int m_Lifetime = c_DefaultLifetime;
        private eState m_Status;

        // Keeps track of ODS destinations...
        private StringCollection m_ODSDestinations = null;

        // For keeping the log
        private System.Text.StringBuilder m_Log = null;
        private List<LanguageServiceLineType> m_LineTypes;
        private List<LanguageServiceCarriageControl> m_LineCC;
        private List<string> m_LogLines;

        private static long s_Count = 0;
        #endregion


        #region helpers
        internal string GetGARRETRAMacroValue(string macroVar)
        {
            return GetGARRETRAMacroValue(m_iWS, macroVar);
        }

        internal string GetGARRETRASystemOption(string name)
        {
            return GetGARRETRASystemOption(m_iWS, name);
        }

        /// <summary>
        /// "SERVER" means the server's current value is kept and copied into SystemSettings instead
        /// of being set. For example, varname "V7" with memname "SERVER" submits "options
        /// validvarname=V7;" and stores the server's VALIDMEMNAME. When both are "SERVER", nothing
        /// is submitted. The comparison is case-sensitive.
        /// </summary>
        public void SetGARRETRANamingOptions(string varname, string memname)
        {
            string sascode = string.Empty;
            if ((varname != "SERVER") && (memname != "SERVER"))
            {
                sascode = string.Format("options validvarname={0} validmemname={1}; ", varname, memname);
            }
            else if (varname != "SERVER")
            {
                sascode = string.Format("options validvarname={0};", varname);
            }
            else if (memname != "SERVER")
            {
                sascode = string.Format("options validmemname={0};", memname);
            }

            if (varname == "SERVER")
            {
                SystemSettings.ValidVarNameOptionOnServer = GetGARRETRASystemOption("VALIDVARNAME");
            }

            if (memname == "SERVER")
            {
                SystemSettings.ValidMemNameOptionOnServer = GetGARRETRASystemOption("VALIDMEMNAME");
            }

            if (!sascode.Equals(string.Empty))
            {
                Submit(sascode);
            }
        }

        /// <summary>
        /// Reads the value from the first matching row; no row, or any error (which is logged as a
        /// warning), yields an empty string.
        /// </summary>
        internal static string GetGARRETRAMacroValue(IWorkspace iWS, string macroVar)
        {
            OleDbConnection conn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + iWS.UniqueIdentifier);
            string value = string.Empty;
            try
            {
                conn.Open();
                // The macro name is escaped by doubling single quotes before it goes into the
                // literal.
                string sql = string.Format(System.Globalization.CultureInfo.InvariantCulture, "select value from sashelp.vmacro where name='{0}'", EscapeSqlLiteral(macroVar));
                OleDbCommand cmd = new OleDbCommand(sql, conn);
                OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                try
                {
                    if (dr.Read())
                    {
                        value = dr["value"].ToString();
                    }
                }
                finally
                {
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                s_Logger.Warn("GetGARRETRAMacroValue() - Cannot get macro value", e);
            }
            finally
            {
                conn.Close();
            }
            return value;
        }
        #endregion


        /// <summary>
        /// Returns the names of entries whose type category is a plain file, so directories are
        /// skipped; the order is the order the file service returned.
        /// </summary>
        public System.Collections.Generic.List<string> GetFileList(string path)
        {
            Array fileNames, fileTypes, typesCat, modTimes, sizes;
            long[] subDirCount;

            bool[] attrs = new bool[6];
            attrs[0] = true;
            attrs[2] = true;

            System.Array attrArr = attrs;
            string filter;

            GARRETRAFileService.ListFiles(IFileService, path, FileServiceListFilesMode.fileServiceListAll, ref attrArr, out filter, out fileNames, out fileTypes, out typesCat, out subDirCount, out modTimes, out sizes);

            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();

            // Indexes typesCat and fileNames together, so the two arrays line up entry by entry.
            for (int i = 0; i < typesCat.Length; i++)
            {
                if ((FileServiceTypeCategory)(typesCat.GetValue(i)) == FileServiceTypeCategory.fileServiceFile)  // Meaning: if it's a file type
                {
                    list.Add(fileNames.GetValue(i) as string);
                }
            }
            return (list);
        }
    }

    #endregion
}
