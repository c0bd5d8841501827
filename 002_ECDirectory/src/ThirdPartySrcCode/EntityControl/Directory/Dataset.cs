/*
 * Represents a leaf data member whose parent is a Library and whose grandparent is a Server. A
 * static check tests a proposed name and also builds a cleaned-up version of it. Columns is
 * created lazily under a lock, and Update throws the cached collection away so the next access
 * builds a new one. PopulateColumns borrows a workspace from the Server and queries a column
 * dictionary view over OLE DB. It adds one Column per returned row to the collection it is given,
 * then gives the workspace back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime;
using GARRETRA.EC.Utilities;
using System.Text;
using System.Data;
using System.Data.OleDb;


namespace GARRETRA.EC.Directory.Model
{
    #region Class Dataset

    public class Dataset : Base
    {

        /// <summary>
        /// Runs logging setup once, before the type is first used.
        /// </summary>
        static Dataset()  
        {
            GARRETRA.EC.Utilities.CompassFileAppender.InitLog4Net();
        }

        #region Constructors

        /// <summary>
        /// Guards the lazy creation and the reset of m_Columns.
        /// </summary>
        private object m_Sync = new object();
        internal Dataset(String name, Base parent) : base(name, name, parent, eNodeType.Leaf)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true only when the name needs no change; derivedValidName receives the cleaned
        /// name. For example, " 9ab-c" is trimmed, so the result is false. The leading digit and
        /// the '-' become '_', giving "_ab_c". An empty or all-blank name returns false with
        /// derivedValidName left as "".
        /// </summary>
        public static bool IsValidName(String name, out string derivedValidName)
        {
            String trimmed = name.Trim();
            derivedValidName = "";

            int len = trimmed.Length;
            if (len <= 0)
                return false;
            else
            {
                // Any leading or trailing whitespace already makes the name invalid.
                bool fStatus = (name == trimmed);  // False if it was trimmed !

                // Reserved names are matched ignoring case, so "_data_" is rejected too; the only
                // suggestion offered is "_RESV_".
                if  (String.Compare (trimmed, "_NULL_", StringComparison.OrdinalIgnoreCase) == 0   ||
                     String.Compare (trimmed, "_DATA_", StringComparison.OrdinalIgnoreCase) == 0   ||
                     String.Compare (trimmed, "_LAST_", StringComparison.OrdinalIgnoreCase) == 0   )
                {
              derivedValidName = "_RESV_";
              return false;
                }
                else
                {
                    StringBuilder sb;

                    int i = 0;

                    // A 40-character name keeps its first 32 characters and is reported invalid.
                    if (len > 32)
                    {
                        len = 32;
                        sb = new StringBuilder(trimmed.Substring(0, 32));
                        fStatus = false;
                    }
                    else
                    {
                        sb = new StringBuilder(trimmed);
                    }

                    // A leading digit is replaced and i is advanced, so the loop below starts at
                    // the second character.
                    if (sb[i] >= '0' && sb[i] <= '9')
                    {
                        fStatus = false;
                        sb[i] = '_';
                        i++;
                    }

                    // Only ASCII letters, digits and '_' survive; any other character, including
                    // non-ASCII letters, becomes '_'.
                    for (; i < len; i++)
                    {
                        if (sb[i] >= 'A' && sb[i] <= 'Z') continue;
                        if (sb[i] >= 'a' && sb[i] <= 'z') continue;
                        if (sb[i] >= '0' && sb[i] <= '9') continue;
                        if (sb[i] == '_') continue;
                        fStatus = false;
                        sb[i] = '_';
                    }

                    derivedValidName = sb.ToString();                    
                }
                return fStatus;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Both casts throw InvalidCastException if the node is placed under a different parent
        /// type.
        /// </summary>
        public Library Library { get { return (Library)m_Parent; } }
        public Server Server { get { return (Server)m_Parent.Parent; } }

        public enum eType { Data, View };
        private eType m_Type;

        public eType Type
        {
            get { return m_Type; }
            internal set { m_Type = value; }
        }

        private bool m_fIndexed;

        public bool IsIndexed
        {
            get { return m_fIndexed; }
            internal set { m_fIndexed = value; }
        }

        public bool IsReadOnly
        {
            get { return ((Library)m_Parent).IsReadOnly; }
        }

        private volatile Collection m_Columns;
        public Collection Columns
        {
            get
            {
                if (m_Columns == null)
                {
                    lock (m_Sync)
                    {
                        // The second check inside the lock means two racing threads create only
                        // one Collection; volatile makes the new reference visible to the unlocked
                        // first check.
                        if (m_Columns == null)
                            m_Columns = new Collection("Columns", typeof(Column), null, this, eNodeType.Branch, false, false);
                    }
                }
                return m_Columns;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Clearing under the same lock used by Columns means the next Columns access builds a
        /// fresh collection.
        /// </summary>
        public override void Update()
        {
            lock (m_Sync)
                m_Columns = null;
            base.Update();
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Returns true when every row is added. Any failure in opening, querying or building a
        /// Column is wrapped in a GARRETRAOperation SDSException.
        /// </summary>
        internal bool PopulateColumns(Collection collection)
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            OleDbConnection conn = new OleDbConnection("Provider=garretra.iomprovider.1; GARRETRA Workspace ID=" + ws.ID);
            Library library = m_Parent as Library;
            // The library is assigned to the same borrowed workspace whose ID the connection
            // string names, before the query runs.
            library.Assign(ws);

            try
            {
                conn.Open();

                string sql = "select * from sashelp.vcolumn where libname='{0}' and memname='{1}'";
                // Single quotes are doubled, so a member named O'X becomes 'O''X' inside the
                // literal.
                string s = string.Format(CultureInfo.InvariantCulture, sql, EscapeSqlLiteral(Library.Libref), EscapeSqlLiteral(m_Name));

                OleDbCommand cmd = new OleDbCommand(s, conn);
                // CloseConnection ties the connection to the reader, so closing the reader also
                // closes the connection; the later conn.Close is then harmless.
                OleDbDataReader dr = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                try
                {
                    while (dr.Read())
                    {
                        // varnum and sortedby are converted with the invariant culture. A value
                        // that cannot convert aborts population, and the error is wrapped below.
                        Column column = new Column(
                            dr["name"].ToString(),
                            this,
                            dr["type"].ToString(),
                            dr["length"].ToString(),
                            dr["format"].ToString(),
                            dr["informat"].ToString(),
                            dr["label"].ToString(),
                            Convert.ToInt32(dr["varnum"], CultureInfo.InvariantCulture),
                            Convert.ToInt32(dr["sortedby"], CultureInfo.InvariantCulture));
                        collection.Add(dr["name"].ToString(), column);
                    }
                }
                finally
                {
                    dr.Close();
                }
            }
            catch (Exception e)
            {
                throw new SDSException(eErrorCode.GARRETRAOperation, e);
            }
            finally
            {
                conn.Close();
                // The workspace goes back to the Server on success and on failure alike.
                Server.ReturnWorkspace(ws);
            }
            return true;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Null passes through unchanged and formats as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion  
    }

    #endregion
}
