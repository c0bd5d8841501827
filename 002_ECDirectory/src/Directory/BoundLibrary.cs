using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Data;
using System.Data.OleDb;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Encapsulates a server bound library.
    /// </summary>
    public class BoundLibrary : Base
    {
        /// <summary>
        ///     Path on server
        /// </summary>
        private string     m_Path;

        /// <summary>
        ///     Lib ref to library on server
        /// </summary>
        private string     m_Libref;
        
        /// <summary>
        ///     Keeps track when status has been determined
        /// </summary>
        private bool m_fStatusValid;

        /// <summary>
        ///     Collection of datasets contained in the library.
        /// </summary>
        private Collection m_BoundDatasets;

        /// <summary>
        ///     Synchronizes between threads.
        /// </summary>
        private object     m_Sync = new object();

        /// <summary>
        ///     Constructor
        /// </summary>
        internal BoundLibrary(string name, Base parent, string path)
            : base(name, name, parent, eNodeType.Branch)
        {
            m_Path = path;
        }

        /// <summary>
        ///     Assigns the library.
        /// </summary>
        /// <param name="ws"></param>
        /// <returns></returns>
        public GARRETRA.ILibref Assign(GARRETRAWorkspace ws)
        {
            // sync to ensure uniqueness of name
            lock(m_Sync)
            {
                // get unique temp name
                m_Libref = MakeTempName();

                GARRETRA.ILibref lib = null;
                // Each Assign stores a fresh "BL" + 6-character uppercase libref in m_Libref,
                // overwriting the previous one. The lock keeps two threads from interleaving name
                // creation and assignment on this instance.
                try { lib = ws.DataService.AssignLibref(m_Libref, "", m_Path, "DISP=SHR"); }
                catch (Exception e) 
                { 
                    // Any assignment failure reaches callers as SDSException with
                    // GARRETRAOperation, with the original exception kept as the inner exception.
                    throw new SDSException(eErrorCode.GARRETRAOperation, e); 
                }

                return lib;
            }
        }

        /// <summary>
        ///     Deassigns the library.
        /// </summary>
        /// <param name="ws"></param>
        public void Deassign(GARRETRAWorkspace ws)
        {
            // sync to ensure uniqueness of name
            lock(m_Sync)
            {
                // Releases only the libref stored by the most recent Assign, so Assign and
                // Deassign must pair up on the same instance and workspace.
                try { ws.DataService.DeassignLibref(m_Libref); }
                catch (Exception e)
                {
                    throw new SDSException(eErrorCode.GARRETRAOperation, e);
                }
            }
        }

        /// <summary>
        ///     Refreshes the bound datasets in the library.
        /// </summary>
        public override void Refresh()
        {
            // Clearing the cache first makes the getter build a new Collection instead of handing
            // back the old one.
            m_BoundDatasets = null;
            m_BoundDatasets = BoundDatasets;
        }
        
        /// <summary>
        ///     Returns the collection of datasets in the library.
        /// </summary>
        public Collection BoundDatasets
        {
            get
            {
                // Built once on first read; later reads return the same instance until Refresh
                // clears it.
                if (m_BoundDatasets == null)
                    m_BoundDatasets = new Collection(Strings.BoundLibraries, typeof(BoundDataset), null, this, eNodeType.Branch, true, false);

                return m_BoundDatasets;
            }
        }

        /// <summary>
        ///     Returns the parent server.
        /// </summary>
        public Server Server
        {
            // The parent must be a BoundFolder, otherwise the cast throws InvalidCastException.
            get { return ((BoundFolder)m_Parent).Server; }
        }

        /// <summary>
        ///     Returns the path of the library.
        /// </summary>
        public string Path
        {
            get { return m_Path; }
        }

        /// <summary>
        ///     Gets read-only status.
        /// </summary>
        public bool IsReadOnly
        {
            get 
            {
                // The status is cached only after a successful probe; if Assign throws, the flag
                // stays false and the next read probes again.
                if (!m_fStatusValid)
                {
                    // need to assign libref to get the properties
                    GARRETRAWorkspace ws = Server.GetWorkspace();
                    // The Monitor lock is reentrant, so the nested locks in Assign and Deassign do
                    // not deadlock. Holding it across both calls stops another thread from
                    // replacing m_Libref in between.
                    lock(m_Sync)
                    try
                    {
                        GARRETRA.ILibref lib = Assign(ws);
                        m_fReadOnly = lib.IsReadOnly;
                        m_fStatusValid = true;
                        Deassign(ws);
                    }
                    finally { Server.ReturnWorkspace(ws); }
                }

                return m_fReadOnly; 
            }
        }

        /// <summary>
        ///     Populates the list of datasets in the library.
        /// </summary>
        internal void PopulateBoundDatasets(ref Collection collection)
        {
            // The borrowed workspace must go back to Server. The nested finally at the end still
            // returns it when Deassign throws.
            GARRETRAWorkspace ws = Server.GetWorkspace();
            lock(m_Sync)
            try
            {
                Assign(ws);

                GARRETRA.IWorkspace s = ws.Workspace;

                // open RO connection to OLE DB provider
                OleDbConnection conn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + s.UniqueIdentifier);
                try
                {
                    conn.Open();

                    // Lists members of the libref just assigned, limited to DATA and VIEW members.
                    // The libref comes from MakeTempName, so it is already uppercase.
                    string eStr = "select * from sashelp.vmember where libname='{0}' and memtype in ('DATA' 'VIEW')";
                    string str  = String.Format(CultureInfo.InvariantCulture, eStr, m_Libref);

                    // execute and iterate of datasets
                    OleDbCommand cmd = new OleDbCommand(str, conn);
                    // CloseConnection closes conn when the reader closes. The outer conn.Close
                    // then runs on an already closed connection, which OleDbConnection allows.
                    OleDbDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                    try
                    {
                        while (reader.Read())
                        {
                            // create the dataset OM
                            BoundDataset bd = new BoundDataset(reader["memname"].ToString(), this);
                            // Only the exact value "yes" marks the dataset as indexed.
                            bd.IsIndexed = reader["index"].ToString() == "yes";
                            // Any memtype other than "DATA" becomes View; the query already
                            // restricts rows to DATA and VIEW.
                            bd.Type = (reader["memtype"].ToString() == "DATA") ? 
                                         Dataset.eType.Data : Dataset.eType.View;

                            // add to list
                            collection.Add(reader["memname"].ToString(), bd);
                        }
                    }
                    finally { reader.Close(); }
                }
                catch (Exception e) { throw new SDSException(eErrorCode.GARRETRAOperation, e); }
                finally { conn.Close(); }
            }
            finally { try { Deassign(ws); } finally { Server.ReturnWorkspace(ws); } }
        }

        /// <summary>
        ///     Helps create a lib ref for tables
        /// </summary>
        private static string MakeTempName()
        {
            // 'BL' + 6 char unique key
            return String.Format(CultureInfo.InvariantCulture, "BL{0}", Util.GetUniqueKey(6, true).ToUpperInvariant());
        }
    }
}
