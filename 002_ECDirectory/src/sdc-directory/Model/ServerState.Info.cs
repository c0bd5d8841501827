using System;

namespace GARRETRA.EC.Directory.Model
{
    partial class ServerState
    {
        /// <summary>
        /// Reads the server's description from a new workspace: the session's temporary folder (where the
        /// session's TEMP filerefs live) and, from its path, the path delimiter, the file system and the
        /// operating system family. Release, encoding and host details come only through the IOM data
        /// provider (OLE DB), which this runtime lacks, and are left unset.
        /// </summary>
        private void GetInfo(GARRETRA.IWorkspace iWS)
        {
            GARRETRA.IFileService fs = iWS.FileService;

            string tempName;
            string tempFile;
            fs.AssignFileref("", "TEMP", null, "", out tempName);
            try
            {
                fs.FindFileref(tempName, out tempFile);
            }
            finally
            {
                fs.DeassignFileref(tempName);
            }

            if (tempFile.IndexOf('\\') >= 0)
            {
                m_Delimiter = '\\';
                m_FileSystem = Server.eFileSystem.Windows;
            }
            else if (tempFile.IndexOf('/') >= 0)
            {
                m_Delimiter = '/';
                m_FileSystem = Server.eFileSystem.Unix;
            }
            else
            {
                m_Delimiter = '/';
                m_FileSystem = Server.eFileSystem.MVS;
            }
            int sep = tempFile.LastIndexOf(m_Delimiter);
            m_TempPath = (sep > 0 ? tempFile.Substring(0, sep) : tempFile);

            m_OSFamily = (m_FileSystem == Server.eFileSystem.Windows ? "WIN" : m_FileSystem == Server.eFileSystem.Unix ? "UNIX" : "OS");
            m_OSName = m_OSFamily;
            m_ClientUserID = Environment.UserName;

            s_Logger.InfoFormat("Server temporary path = {0}, file system = {1}", m_TempPath, m_FileSystem);
        }
    }
}
