using System;
using System.Data.OleDb;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Encapsulates a single dataset in a bound library on a server.
    /// </summary>
    public class BoundDataset : Base
    {
        /// <summary>
        ///     Type attribute of MEMBER it represents
        /// </summary>
        private Dataset.eType    m_Type;

        /// <summary>
        ///     Flags if the member is indexed
        /// </summary>
        private bool            m_fIndexed;

        /// <summary>
        ///     Constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        internal BoundDataset(string name, Base parent)
            : base(name, name, parent, eNodeType.Leaf)
        {
        }    

        /// <summary>
        ///     Returns the parent BoundLibrary
        /// </summary>
        public BoundLibrary BoundLibrary
        {
            get { return m_Parent as BoundLibrary; }
        }

        /// <summary>
        ///     Returns the BoundLibrary's parent server.
        /// </summary>
        public Server Server
        {
            get { return ((BoundLibrary)m_Parent).Server; }
        }

        /// <summary>
        ///     Type getter
        /// </summary>
        public Dataset.eType Type
        {
            get { return m_Type; }
            internal set { m_Type = value; }
        }

        /// <summary>
        ///     Indexed state getter
        /// </summary>
        public bool IsIndexed
        {
            get { return m_fIndexed; }
            internal set { m_fIndexed = value; }
        }

        /// <summary>
        ///     Read-only getter
        /// </summary>
        public bool IsReadOnly
        {
            get { return ((BoundLibrary)m_Parent).IsReadOnly; }
            internal set { m_fReadOnly = value; }
        }
    }
}
