using System;

using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Session;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Task
{
    /// <summary>
    /// Provides helper methods for server, library and user folder names.
    /// </summary>
    public class TaskAPI
    {
        private Server m_Server;

        /// <summary>
        /// Looks up the server and makes sure we can access its workspace.
        /// </summary>
        public TaskAPI(string serverName)
        {
            if (string.IsNullOrEmpty(serverName))
            {
                throw new ArgumentException("TaskAPI requires a valid server name", "serverName");
            }

            var directory = Util.CurrentSession.GetService("Directory") as DirectoryService;
            m_Server = directory.Broker.Root.Servers[serverName] as Server;
            if (m_Server == null)
            {
                throw new ArgumentException("Server does not exist.", "serverName");
            }
            
            m_Server.ReturnWorkspace(m_Server.GetWorkspace());
        }

        /// <summary>
        /// Creates the full path of a file relative to the user folder on the server.
        /// </summary>
        /// <param name="filename">The file name or relative path</param>
        public string MakeServerPath(string filename)
        {
            return m_Server.UserFolder.MakePath(filename);
        }

        /// <summary>
        /// Gets the server name from a Directory full name.
        /// </summary>
        /// <param name="fullname">The Directory full name</param>
        public static string GetServerName(string fullname)
        {
            DirectoryService directory;
            
            // If fullname is null, empty or a filepath return the default server
            if (string.IsNullOrEmpty(fullname) || fullname.StartsWith("\\"))
            {
                directory = LocalSession.Instance.GetService("Directory") as DirectoryService;
                return ((Provider)directory.Broker.OMSProvider).DefaultServer;
            }

            var folderNames = fullname.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // There must be more than 3 parts to get the server
            if (folderNames.Length <= 3)
            {
                return null;
            }
            return folderNames[2];
        }

        /// <summary>
        /// Gets the library name from a Directory full name.
        /// </summary>
        /// <param name="fullname">The Directory full name</param>
        public static string GetLibraryName(string fullname)
        {
            // If fullname is null, empty or a filepath there is no library
            if (string.IsNullOrEmpty(fullname) || fullname.StartsWith("\\"))
            {
                return null;
            }

            var folderNames = fullname.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // There must be more than 4 parts to get the library
            if (folderNames.Length <= 4)
            {
                return null;
            }
            return folderNames[4];
        }

        /// <summary>
        /// Gets the name of the user library.
        /// </summary>
        public string UserLibraryName
        {
            get { return m_Server.UserLibrary.Name;  }
        }

        /// <summary>
        /// Gets the name of the user files folder.
        /// </summary>
        public string UserFolderName
        {
            get { return m_Server.UserFolder.Name;  }
        }
  
    }
}
