/*
 * A tree node for a directory on a server, holding its path and modification time. Its Folders and
 * Files collections are created lazily under one lock. Each file operation borrows a workspace
 * from the nearest Server ancestor and returns it in a finally block. At construction, Initialize
 * sets case sensitivity and the folder type from the server's file system. Refresh clears the file
 * service's cache and rebuilds both collections; CreateFile relies on this to find the file it
 * just made.
 */
using System;
using System.IO;
using System.Runtime;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    #region Class Folder

    public class Folder : Base,IFileBased
    {
        #region Constructors

        internal Folder(string name, Base parent, string path, DateTime modTime) : base(name, name, parent, eNodeType.Tree) 
        {
            m_Path = path;
            m_ModTime = modTime;
            // Initialize needs a Server among the ancestors; without one, Server returns null and
            // construction throws.
            Initialize();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Generates a unique name based on given name.
        /// </summary>
        /// <param name="name">name to be used as basis for uniqueness.</param>
        /// <returns>the new name</returns>
        public string CreateChildFolder(string name)
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                // The name is made unique against the Folders collection first, so the returned
                // name may differ from the argument.
                name = Folders.GenerateUniqueName(name);
                ws.FileService.CreateDirectory(m_Path, name);
                return name;
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }

        public string MakePath(string fileName)
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                return ws.FileService.MakePath(m_Path, fileName);
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }

        public File CreateFile(string name)
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                ws.FileService.CreateFile(MakePath(name));
                // Refreshing reloads m_Files so the new file can be looked up; if the name is not
                // found, the as-cast yields null.
                Refresh();
                return m_Files[name] as File;
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }
 
        public void Delete()
        {
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                ws.FileService.Delete(this);
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }

		/// <summary>
		/// Top folders are never renamed; other folders are renamed within the parent's path, and
		/// base.Update runs only if the rename succeeds.
		/// </summary>
		public override void Update()
		{
			//do not rename if it's top directory
			if(IsTop)
				return;

            GARRETRAWorkspace ws = Server.GetWorkspace();
            try
            {
                string parentPath = ((Folder)m_Parent).Path;
                ws.FileService.RenameFolder(MakePath(parentPath, m_OriginalName), MakePath(parentPath, m_Name));
			    base.Update();
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
		}

        /// <summary>
        /// Uses a high-priority workspace. Both caches are cleared and then read back through the
        /// properties, which recreates them; this is done outside m_Sync.
        /// </summary>
        public override void Refresh()
        {
            GARRETRAWorkspace ws = Server.GetWorkspace(ePriority.High);
            try { ws.FileService.Clear(); } finally { Server.ReturnWorkspace(ws); }
            m_Folders = null;
            m_Files = null;
            m_Folders = Folders;
            m_Files = Files;
        }

        public Server.eFileSystem FileSystem
        {
            get { return Server.FileSystem; }
        }

        public bool IsTop
        {
            // Compares the exact type, so a parent of a Folder subclass also counts as top.
            get { return (m_Parent.GetType() != typeof(Folder)); }
        }

        /// <summary>
        /// Guards lazy creation of both m_Folders and m_Files.
        /// </summary>
        private object m_Sync = new object();
        
        private volatile Collection m_Folders;
        
        public Collection Folders
        {
            get
            {
                if (m_Folders == null)
                {
                    lock (m_Sync)
                    {
                        if (m_Folders == null)
                        {
                            // The case sensitivity set by Initialize decides how child names are
                            // matched.
                            m_Folders = new Collection("Folders", typeof(Folder), null, this, eNodeType.Tree, m_fIgnoreCase, false);
                        }
                    }
                }
                return m_Folders;
            }

        }

        private volatile Collection m_Files;
        public Collection Files
        {
            get
            {
                if (m_Files == null)
                {
                    lock (m_Sync)
                    {
                        if (m_Files == null)
                        {
                            m_Files =
                                new Collection("Files", typeof(File), null, this,
                                               eNodeType.Branch, m_fIgnoreCase, false);

                        }
                    }
                }
                return m_Files;
            }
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

        #region Enums

        public enum eType { Normal, PDS, User }
        private eType m_Type;
        #endregion

        #region Public Properties

        public eType Type
        {
            get { return m_Type; }
        }

        public Server Server
        {
            get
            {
                // Walks up the ancestors and returns the first Server, or null if there is none.
                for (Base b = Parent; b != null; b = b.Parent)
                {
                    Server s = b as Server;
                    if (s != null) return s;
                }
                return null;
            }
        }

        public string Path
        {
            get { return m_Path; }
        }

        public DateTime LastModified
        {
            get { return m_ModTime; }
        }

        #endregion
        #region Implemntation

        private string m_Path;
        private DateTime m_ModTime;

        /// <summary>
        /// On MVS a name ending in '*' is User, a top folder is Normal, and any other folder is
        /// PDS; Windows ignores case and Unix does not. Any other file system throws, with the
        /// value stored in the exception's Data.
        /// </summary>
        private void Initialize()
        {
            switch (Server.FileSystem)
            {
                case Server.eFileSystem.MVS:
                    m_fIgnoreCase = true;
                    if (m_Name.EndsWith("*", StringComparison.OrdinalIgnoreCase))
                        m_Type = eType.User;
                    else if (IsTop)
                        m_Type = eType.Normal;
                    else
                        m_Type = eType.PDS;
                    break;
                case Server.eFileSystem.Windows:
                    m_fIgnoreCase = true;
                    m_Type = eType.Normal;
                    break;
                case Server.eFileSystem.Unix:
                    m_fIgnoreCase = false;
                    m_Type = eType.Normal;
                    break;
                default:
                    InvalidOperationException e = new InvalidOperationException("Unsupported machine type");
                    e.Data["Server.Filesystem"] = Server.FileSystem;
                    throw e;
            }
        }

        /// <summary>
        /// Uses a high-priority workspace and fills the given collection from the file service.
        /// </summary>
        internal void Populate(string path, Collection collection)
        {
            GARRETRAWorkspace ws = Server.GetWorkspace(ePriority.High);
            try
            {
                ws.FileService.Populate(path, collection);
            }
            finally
            {
                Server.ReturnWorkspace(ws);
            }
        }
        #endregion
    }

    #endregion
}
