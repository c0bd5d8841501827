/*
 * Reads one page of a data set as rows of text cells. Open borrows a connection, and each Read
 * replaces the buffered rows with the requested slice. GetValues returns that buffer, and Close
 * gives the connection and workspace back. Read must come after Open.
 */
using System.Collections.Generic;
using System.Data.OleDb;
using GARRETRA.EC.Data.Model;

namespace GARRETRA.EC.Data
{
    /// <summary>Reads a page of rows of a data set ("server.libref.member") as text cells.</summary>
    public class DataReader
    {
        private readonly DataSource m_Source;
        private OleDbConnection m_Connection;
        private readonly List<IDataRow> m_Rows = new List<IDataRow>();

        public DataReader(string source)
        {
            m_Source = new DataSource(source);
        }

        public void Open()
        {
            m_Connection = m_Source.Open();
        }

        /// <summary>Reads count rows from the zero-based row start.</summary>
        public void Read(int start, int count)
        {
            m_Rows.Clear();
            var cmd = new OleDbCommand(string.Format("select * from {0}.{1}", m_Source.Libref, m_Source.Member), m_Connection);
            using (OleDbDataReader dr = cmd.ExecuteReader())
            {
                int row = 0;
                // The query fetches the whole member, and rows before start are read and skipped;
                // a negative count reads to the end. Example: start 10 and count 5 keep rows 10 to
                // 14, and the loop stops once 15 rows have been counted.
                while (dr.Read() && (count < 0 || row < start + count))
                {
                    if (row++ < start)
                        continue;
                    var cells = new List<IDataCell>();
                    for (int i = 0; i < dr.FieldCount; i++)
                        cells.Add(new DataCell(dr[i].ToString()));
                    m_Rows.Add(new DataRow(cells));
                }
            }
        }

        public IList<IDataRow> GetValues()
        {
            // The live list is returned, and the next Read clears it.
            return m_Rows;
        }

        public void Close()
        {
            m_Source.Close(m_Connection);
            m_Connection = null;
        }

        private class DataRow : IDataRow
        {
            public DataRow(IList<IDataCell> items) { Items = items; }
            public IList<IDataCell> Items { get; private set; }
        }

        private class DataCell : IDataCell
        {
            public DataCell(string text) { Text = text; }
            public string Text { get; private set; }
        }
    }
}
