/*
 * Describes one data set. Open borrows a connection through the DataSource and reads the
 * observation count from the vtable dictionary view. Populate then uses that same connection to
 * read column names and labels from the vcolumn view in variable order, so it must come after
 * Open. Close gives the connection and the workspace back.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using GARRETRA.EC.Data.Model;

namespace GARRETRA.EC.Data
{
    /// <summary>
    /// The model of a data set: its observation count (sashelp.vtable) and columns (sashelp.vcolumn).
    /// </summary>
    public class DataProvider
    {
        private readonly DataSource m_Source;
        private OleDbConnection m_Connection;
        private readonly List<IDataColumn> m_Columns = new List<IDataColumn>();

        /// <param name="maxRows">Largest number of rows a reader of this model asks for.</param>
        /// <param name="pageSize">Rows in a page.</param>
        public DataProvider(DataSource source, int maxRows, int pageSize)
        {
            m_Source = source;
            Properties = new DataProperties();
        }

        public DataProperties Properties { get; private set; }

        public IList<IDataColumn> Columns { get { return m_Columns; } }

        public void Open()
        {
            m_Connection = m_Source.Open();
            // DataSource.Escape doubles quotes and upper-cases the names to match the dictionary
            // view's stored names; when no row matches, ExecuteScalar returns null and
            // Convert.ToInt64 turns it into 0.
            var cmd = new OleDbCommand(string.Format("select nlobs from sashelp.vtable where libname='{0}' and memname='{1}'",
                m_Source.Escape(m_Source.Libref), m_Source.Escape(m_Source.Member)), m_Connection);
            Properties.Nlobs = Convert.ToInt64(cmd.ExecuteScalar());
        }

        public void Populate()
        {
            // Clearing first makes Populate repeatable, and each column's Index is the list count
            // before it is added, which is its zero-based position in variable order.
            m_Columns.Clear();
            var cmd = new OleDbCommand(string.Format("select name, label from sashelp.vcolumn where libname='{0}' and memname='{1}' order by varnum",
                m_Source.Escape(m_Source.Libref), m_Source.Escape(m_Source.Member)), m_Connection);
            using (OleDbDataReader dr = cmd.ExecuteReader())
            {
                while (dr.Read())
                    m_Columns.Add(new DataColumn(dr["name"].ToString(), dr["label"].ToString(), m_Columns.Count));
            }
        }

        /// <summary>
        /// The connection field is cleared so a later Populate cannot use a connection that has
        /// already been closed.
        /// </summary>
        public void Close()
        {
            m_Source.Close(m_Connection);
            m_Connection = null;
        }

        public class DataProperties
        {
            public long Nlobs { get; internal set; }
        }

        private class DataColumn : IDataColumn
        {
            public DataColumn(string name, string label, int index) { Name = name; Label = label; Index = index; }
            public string Name { get; private set; }
            public string Label { get; private set; }
            public int Index { get; private set; }
        }
    }
}
