/*
 * A leaf node for a file in a server folder, with the size and modification time captured when it
 * is built. Renaming through Update, deleting, and building paths each borrow a workspace from the
 * Server and return it in a finally block. IsValidName adds MVS member-name rules on top of the
 * base check.
 */
using System;
using System.Globalization;
using System.Runtime;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    #region Class File

    public partial class File : Base, IFileBased
    {
        #region Constructors

        internal File(string name, Base parent, DateTime modTime, long size) : base(name, name, parent, eNodeType.Leaf)
        {
            m_ModTime = modTime;
            m_Size = size;
            // Name matching follows the parent's case sensitivity.
            m_fIgnoreCase = parent.IgnoreCase;
        }

        #endregion

        #region Overloaded Methods

        /// <summary>
        /// Renames from the original name to the current name inside the parent folder's path;
        /// base.Update runs only if the rename succeeds.
        /// </summary>
        public override void Update()
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                string parentPath = ((Folder)m_Parent).Path;
                ws.FileService.RenameFile(MakePath(parentPath, m_OriginalName), MakePath(parentPath, m_Name));
                base.Update();
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }

        #endregion

        #region Public Methods

        public void Delete()
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                ws.FileService.Delete(Path, true);
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }

        /// <summary>
        /// On MVS a name must be 1–8 characters, all uppercase under the invariant culture, and
        /// start with a letter, '$', '@' or '#'. So "MYPDS" passes, while "mypds" and "9ABC" fail.
        /// Other file systems need only the base check.
        /// </summary>
        public static bool IsValidName(string name, Server server)
        {
            if (!Base.IsValidName(name))
                return false;

            if (server.FileSystem == Server.eFileSystem.MVS)
            {
                if (name.Length < 1 || name.Length > 8 ||
                    name != name.ToUpper(CultureInfo.InvariantCulture) ||
                    (!char.IsLetter(name[0]) && name[0] != '$' && name[0] != '@' && name[0] != '#'))
                    return false;
                return true;
            }
            return true;
        }

        public string MakePath(string parentPath, string child)
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                return ws.FileService.MakePath(parentPath, child);
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }

        #endregion

        #region Public Properties

        public long Size
        {
            get { return m_Size; }
        }

        public Server Server
        {
            get { return ((Folder)m_Parent).Server; }
        }

        public string Path
        {
            // Recomputed on every access through the file service, which borrows a workspace each
            // time.
            get { return MakePath(((Folder)m_Parent).Path, m_Name); }
        }

        public DateTime LastModified
        {
            get { return m_ModTime; }
        }

        #endregion

        #region Enums

        /// <summary>
        /// Flags values combine; for example, Read|Text is 5.
        /// </summary>
        [Flags]
        public enum eAccessModes
        {
            None = 0,
            Read = 1,
            Update = 2,
            Text = 4,
            Binary = 8
        }

        #endregion

        #region Data

        private DateTime m_ModTime;
        private long m_Size;

        #endregion
    }
    #endregion
}
