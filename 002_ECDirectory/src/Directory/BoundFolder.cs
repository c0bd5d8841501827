using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.OleDb;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Encapsulates a bound folder on the server.
    /// </summary>
    public class BoundFolder : Base
    {
        /// <summary>
        ///     Flags if folder is a root folder
        /// </summary>
        private bool       m_fRoot;
        
        /// <summary>
        ///     Root folder path in the form WORK-1, LIBRARY-1
        /// </summary>
        private string     m_RootPath;

        /// <summary>
        ///     Parent server object
        /// </summary>
        private Server     m_Server;

        /// <summary>
        ///     Collection of folders beneath this folder.
        /// </summary>
        private Collection m_Folders;

        /// <summary>
        ///     Collection of libraries beneath this folder.
        /// </summary>
        private Collection m_Libraries;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="parent"></param>
        /// <param name="server"></param>
        /// <param name="rootPath"></param>
        internal BoundFolder(string name, Base parent, Server server, string rootPath)
            : base(name, name, parent, eNodeType.Tree)
        {
            m_Server   = server;
            m_RootPath = rootPath;
            m_fRoot    = (object)parent == (object)server;
        }

        /// <summary>
        ///     Refreshes the contents of the folder.
        /// </summary>
        public override void Refresh()
        {
            // clear
            m_Folders = null;
            m_Libraries = null;

            // re-populate
            m_Folders = BoundFolders;
            m_Libraries = BoundLibraries;
        }
        
        /// <summary>
        ///     Returns the collection of bound folders.
        /// </summary>
        public Collection BoundFolders
        {
            get 
            {
                if (m_Folders == null)
                    m_Folders = new Collection(Strings.BoundLibraries, typeof(BoundFolder), null, this, eNodeType.Tree, true, false);

                return m_Folders;
            }
        }

        /// <summary>
        ///     Returns the collection of bound libraries in the folder.
        /// </summary>
        public Collection BoundLibraries
        {
            get 
            {
                if (m_Libraries == null)
                    m_Libraries = new Collection(Strings.BoundLibraries, typeof(BoundLibrary), null, this, eNodeType.Branch, true, false);

                return m_Libraries;
            }
        }

        /// <summary>
        ///     Returns the parent server.
        /// </summary>
        public Server Server
        {
            get { return m_Server; }
        }

        /// <summary>
        ///     Returns the root path for the folder (i.e. WORK-1\LIBRARY-1).
        /// </summary>
        public string RootPath
        {
            get { return m_RootPath; }
        }

        /// <summary>
        ///     Populates the list of bound folders under the folder.
        /// </summary>
        /// <param name="collection"></param>
        internal void PopulateBoundFolders(ref Collection collection)
        {
            List<string> libs = null;

            // get the bound libraries from the server
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try { libs = ws.FileService.GetBoundLibraries(m_RootPath); }
            finally { Server.ReturnWorkspace(ws); }

            string path = GetVirtualPath();
            string[] comp1 = path.Split('.');
            int level = comp1.Length;
            
            string name = m_RootPath.Substring(0, m_RootPath.Length - 2);
            string last = "";
            for (int i = 0, count = libs.Count; i < count; i++)
            {
                // compose the full path
                string full = name + '.' + libs[i];

                string[] comp2 = full.Split('.'); 
                int len = comp2.Length;
                if (len > (level + 1))
                {
                    // see if it goes under this folder
                    string compPath = comp2[0];
                    for (int j = 1; j < level; j++)
                        compPath += '.' + comp2[j];

                    if (compPath == path)
                    {
                        if (comp2[level] != last)
                        {
                            // add to library
                            BoundFolder folder = new BoundFolder(comp2[level], this, m_Server, m_RootPath);
                            collection.Add(folder.Name, folder);

                            last = comp2[level];
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Populates the libraries list.
        /// </summary>
        /// <param name="collection"></param>
        internal void PopulateBoundLibraries(ref Collection collection)
        {
            List<string> libs = null;

            // get the bound libraries from the server
            GARRETRAWorkspace ws = Server.GetWorkspace();
            try { libs = ws.FileService.GetBoundLibraries(m_RootPath); }
            finally { Server.ReturnWorkspace(ws); }

            string path = GetVirtualPath();
            string[] comp1 = path.Split('.');
            int level = comp1.Length;

            string name = m_RootPath.Substring(0, m_RootPath.Length - 2);

            string last = "";
            for (int i = 0, count = libs.Count; i < count; i++)
            {
                // compose the full path
                string full = name + '.' + libs[i];

                string[] comp2 = full.Split('.');
                int len = comp2.Length;
                if (len == (level + 1))
                {
                    // see if it goes under this folder
                    string compPath = comp2[0];
                    for (int j = 1; j < level; j++)
                        compPath += '.' + comp2[j];

                    if (compPath == path)
                    {
                        if (comp2[level] != last)
                        {
                            // add to library
                            BoundLibrary library = new BoundLibrary(comp2[level], this, full);
                            collection.Add(library.Name, library);

                            last = comp2[level];
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Returns the virtual path to child libraries on the server.
        /// </summary>
        /// <returns></returns>
        private string GetVirtualPath()
        {
            if (m_fRoot)
                return m_Name.Substring(0, m_Name.Length - 2);
            else
                return ((BoundFolder)m_Parent).GetVirtualPath() + '.' + m_Name;
        }
    }
}
