using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices; // for marshalling file handle
using System.IO;
using System.Web;
using GARRETRA.EC.Directory.Model;


namespace GARRETRA.EC.Directory.Model
{
  /// <summary>
  /// Wrapper for IFileService COM object, with additional methods for file transfer operations.
  /// </summary>
  public partial class GARRETRAFileService
  {
    #region Private data
    #region Constants
    private const int c_MVSBufferSize = 27994;
    #endregion

    private GARRETRA.IFileService m_IOMFileService;
    private Server.eFileSystem m_FileSystem;
    private char m_Delimiter;
    private TimeSpan m_TimeOffset;

    private ListFilesData m_ListFilesData;

    private TransferProgressEventHandler m_TransferProgressEventHandler;
    private Object m_TransferProgressData;

    static SortedList<string, List<string>> s_BLCache = new SortedList<string, List<string>>();

    private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    #endregion

    #region Constructors
    /// <summary>
    /// Construct a GARRETRAFileService instance.
    /// </summary>
    /// <param name="iFS">The IFileService instance.</param>
    /// <param name="fileSystem">The file system information.</param>
    /// <param name="offset">Time offset (client - server).</param>
    internal GARRETRAFileService( GARRETRA.IFileService iFS, Server.eFileSystem fileSystem, TimeSpan offset )
    {
      m_IOMFileService = iFS;
      m_FileSystem         = fileSystem;
      m_TimeOffset     = offset;

      switch (m_FileSystem)
      {
        case Server.eFileSystem.Windows:
          m_Delimiter = '\\';
          break;
        case Server.eFileSystem.Unix:
        case Server.eFileSystem.MVS:
          m_Delimiter = '/';
          break;
        default:
          throw new InvalidOperationException("Unsupported server machine OS type");
      }
      s_Logger.Info(string.Format(System.Globalization.CultureInfo.InvariantCulture, "FileSystem = {0}, Delimiter = {1}", this.m_FileSystem, this.m_Delimiter));
    }
    #endregion

    #region Public methods
    /// <summary>
    /// This function populates
    /// File/Folder objects into a passed collection under the passed path based on the
    /// ItemType associated with the collection.
    /// </summary>
    /// <param name="path">The path to populate from (ignoring any directories if the collection is to hold files)</param>
    /// <param name="collection">The collection to populate (type known internally)</param>
    public void Populate(string path, Collection collection)
    {
      // No server call if data are already cached
      if (m_ListFilesData == null || m_ListFilesData.m_Path != path || m_ListFilesData.m_Names == null)
      {
        m_ListFilesData = new ListFilesData(path);
        GARRETRA.FileServiceListFilesMode listFilesMode = PrepareListFilesCall(ref path);

        // make the call to list the files
        try
        {
          ListFiles(m_IOMFileService, path, listFilesMode, ref m_ListFilesData.m_Mask, out m_ListFilesData.m_ListedPath, out m_ListFilesData.m_Names, out m_ListFilesData.m_TypeNames, out m_ListFilesData.m_TypeCategories, out m_ListFilesData.m_Sizes, out m_ListFilesData.m_ModTimes, out m_ListFilesData.m_Engines);
        }
        catch (Exception e)
        {
          throw new SDSException(eErrorCode.GARRETRAOperation, e);
        }
      }

      // number of listed items
      int nItems = m_ListFilesData.m_Names.Length;

      // parse through results and build c# entities
      for (int i = 0; i < nItems; i++)
      {
        // skip the current and parent directory entries
        if (((string)m_ListFilesData.m_Names.GetValue(i)) == "." | ((string)m_ListFilesData.m_Names.GetValue(i)) == "..")
          continue;

        // folders go into folder collections, everything else into file collections
        try
        {
          Base newItem;
          if (((GARRETRA.FileServiceTypeCategory)m_ListFilesData.m_TypeCategories.GetValue(i)) == FileServiceTypeCategory.fileServicePhysicalFolder && collection.ItemType == typeof(Folder))
          {
            newItem = new Folder(m_ListFilesData.m_Names.GetValue(i) as string, collection.Parent, MakePath(this.m_ListFilesData.m_ListedPath, m_ListFilesData.m_Names.GetValue(i) as string), ((DateTime)m_ListFilesData.m_ModTimes.GetValue(i)) + this.m_TimeOffset);
            collection.Add(newItem.Name, newItem);
          }
          else if (((GARRETRA.FileServiceTypeCategory)m_ListFilesData.m_TypeCategories.GetValue(i)) != GARRETRA.FileServiceTypeCategory.fileServicePhysicalFolder && collection.ItemType == typeof(File))
          {
            newItem = new File(m_ListFilesData.m_Names.GetValue(i) as string, collection.Parent, ((DateTime)m_ListFilesData.m_ModTimes.GetValue(i)) + this.m_TimeOffset, m_ListFilesData.m_Sizes[i]);
            collection.Add(newItem.Name, newItem);
          }
        }
        catch
        {
        } // Ignore!
      }
    }

    /// <summary>
    /// Method makes sure that paths are formatted correctly on Unix and
    /// Windows systems given that for contained objects, there may be
    /// a mix of user input and server provided data.
    /// </summary>
    /// <param name="parent">Parent path</param>
    /// <param name="child">Child path</param>
    /// <returns>Formatted path</returns>
    public string MakePath(string parent, string child)
    {
      if (String.IsNullOrEmpty(parent))
        return child;

      // A parent ending in ".*" keeps its trailing dot and is followed directly by the child
      if (parent.EndsWith(".*", System.StringComparison.OrdinalIgnoreCase))
        return parent.Substring(0, parent.Length - 1) + child;

      parent = parent.TrimEnd(new char[] { '/', '\\' });
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}{2}", parent, m_Delimiter, child);
    }

    /// <summary>
    /// Delete a file on the server
    /// </summary>
    /// <remarks>
    /// For MVS sys, now uses the new conversion method for a delete which
    /// handles the current convention of the v3 api to deal with forward slash
    /// pds/member semantics.
    /// </remarks>
    /// <param name="file">The file.</param>
    public void Delete(File file)
    {
      try
      {
        string path = (m_FileSystem == Server.eFileSystem.MVS ? ConvertPathToPDS(file.Path) : file.Path);
        m_IOMFileService.DeleteFile(path);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }

    /// <summary>
    /// Delete a file on the server given a server side path.
    /// </summary>
    /// <remarks>
    /// For MVS sys, uses convention of the v3 api to deal with this situation, but
    /// is also flagged by a calling method can choose to process deletions directly.
    /// </remarks>
    /// <param name="path">The path of the server file</param>
    /// <param name="fCheckForPDS">True if you want MVS to do PDS mapping, false otherwise</param>
    public void Delete(string path, bool fCheckForPDS = true)
    {
      try
      {
        path = (fCheckForPDS && m_FileSystem == Server.eFileSystem.MVS ? ConvertPathToPDS(path) : path);
        m_IOMFileService.DeleteFile(path);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }


    /// <summary>
    /// Delete a folder on the server. Applies only to OS Folders (as opposed
    /// to PDSs, RDBMS schemas, etc.)
    /// </summary>
    /// <remarks>
    /// The folder is refreshed and its files are deleted before the folder itself.
    /// </remarks>
    /// <param name="folder">The folder to delete</param>
    public void Delete(Folder folder)
    {
      try
      {
        folder.Refresh();
        foreach (File file in folder.Files)
          this.Delete(file);

        m_IOMFileService.DeleteFile(folder.Path);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }

    /// <summary>
    /// Rename a file.
    /// </summary>
    /// <param name="oldPath">The old path.</param>
    /// <param name="newPath">The new path.</param>
    public void RenameFile(string oldPath, string newPath)
    {
      try
      {
        if (m_FileSystem == Server.eFileSystem.MVS)
          m_IOMFileService.RenameFile(ConvertPathToPDS(oldPath), ConvertPathToPDS(newPath));
        else
          m_IOMFileService.RenameFile(oldPath, newPath);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }

    /// <summary>
    /// Renames a folder.
    /// </summary>
    /// <param name="oldPath">Old path.</param>
    /// <param name="newPath">New path.</param>
    public void RenameFolder(string oldPath, string newPath)
    {
      try
      {
        m_IOMFileService.RenameFile(oldPath, newPath);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }

    /// <summary>
    /// Creates a directory.
    /// </summary>
    /// <param name="parentPath">The parent path.</param>
    /// <param name="name">The name of the directory to create.</param>
    /// <returns>Implied path (not accurate for MVS PDS...).</returns>
    public string CreateDirectory(string parentPath, string name)
    {
      try
      {
        return m_IOMFileService.MakeDirectory(parentPath, name);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
    }

    /// <summary>
    /// Creates a file.
    /// </summary>
    /// <param name="remotePath">The remote path.</param>
    public void CreateFile(string remotePath)
    {
      bool fMVS = this.m_FileSystem == Server.eFileSystem.MVS;
      GARRETRAFileTransfer garretraFileTransfer = new GARRETRAFileTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      garretraFileTransfer.CreateFile(remotePath);
    }

    /// <summary>
    /// Clears any cached information. (I.e. for refreshes on the client).
    /// </summary>
    public void Clear()
    {
      m_ListFilesData = null;
      s_BLCache.Clear();
    }

    /// <summary>
    /// With a given path String... (for example "GARRETRA" or "C:" or "WORK") you can call into
    /// GARRETRA IOM to determine the ROOT level server-side path based on relative tokens. This
    /// is useful for supporting host aliases, where the root of a path like C: or a
    /// libname resolves to a full server-side location.
    /// </summary>
    /// <param name="path">Relative path</param>
    /// <returns>Root path</returns>
    public string ResolveRootPath(string path)
    {
      GARRETRA.FileServiceListFilesMode listFilesMode = PrepareListFilesCall(ref path);
      System.Array names, typeNames, typeCategories, modTimes, engines;
      long[] sizes;
      System.Array mask = System.Array.CreateInstance(typeof(Boolean), 6);
      for (int i = 0; i < 6; i++)
        mask.SetValue(false, i);

      string basePath;

      // make the call to list the files
      try
      {
        GARRETRA.EC.Directory.Model.GARRETRAFileService.ListFiles(m_IOMFileService, path, listFilesMode, ref mask, out basePath, out names, out typeNames, out typeCategories, out sizes, out modTimes, out engines);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }
      return basePath;
    }

    /// <summary>
    /// Get a file from the GARRETRA file system.
    /// </summary>
    /// <param name="remotePath">The path to the file on GARRETRA.</param>
    /// <param name="localPath">The local path to the file on the PC.</param>
    /// <param name="mode">The transfer mode.</param>
    public void GetFile(string remotePath, string localPath, Server.eTransferMode mode)
    {
      bool fMVS = (this.m_FileSystem == Server.eFileSystem.MVS);
      GARRETRAFileTransfer garretraFileTransfer;
      if (mode == Server.eTransferMode.Binary)
        garretraFileTransfer = new GARRETRABinaryTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      else
        garretraFileTransfer = new GARRETRATextTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      garretraFileTransfer.GetFile(remotePath, localPath, mode);
    }

    /// <summary>
    /// Puts a new file to the GARRETRA file system.
    /// </summary>
    /// <param name="remotePath">The path to the file on GARRETRA; if null, this filename will be used by the GARRETRA workspace.</param>
    /// <param name="localPath">The local path to the file on the PC.</param>
    /// <param name="mode">The transfer mode.</param>
    /// <returns>the destination file name; Note that in the case where remotePath was null this will not always be the same value</returns>
    public string PutFile(string remotePath, string localPath, Server.eTransferMode mode)
    {
      bool fMVS = (this.m_FileSystem == Server.eFileSystem.MVS);
      GARRETRAFileTransfer garretraFileTransfer;
      if (mode == Server.eTransferMode.Binary)
        garretraFileTransfer = new GARRETRABinaryTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      else
        garretraFileTransfer = new GARRETRATextTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      return garretraFileTransfer.PutFile(remotePath, localPath);
    }

    public void TransferFile(GARRETRAFileService srcFS, string srcPath, string destPath, Server.eTransferMode mode)
    {
      bool fMVS = (this.m_FileSystem == Server.eFileSystem.MVS);
      GARRETRAFileTransfer garretraFileTransfer;
      if (mode == Server.eTransferMode.Binary)
        garretraFileTransfer = new GARRETRABinaryTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      else
        garretraFileTransfer = new GARRETRATextTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);

      bool isSrcMVS = srcFS.m_FileSystem == Server.eFileSystem.MVS;

      garretraFileTransfer.TransferFile(srcFS.m_IOMFileService, isSrcMVS, srcPath, destPath);
    }   // TransferFile

    /// <summary>
    /// Put the text to the remote location.
    /// </summary>
    /// <param name="remotePath">The remote path.</param>
    /// <param name="text">The text to send.</param>
    public void PutText(string remotePath, string text)
    {
      bool fMVS = this.m_FileSystem == Server.eFileSystem.MVS;
      GARRETRA.EC.Directory.Model.GARRETRATextTransfer garretraTextTransfer = new GARRETRA.EC.Directory.Model.GARRETRATextTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      garretraTextTransfer.PutText(remotePath, text);
    }

    /// <summary>
    /// Get a partial file from the file system.
    /// </summary>
    /// <param name="remotePath">The path to the file on GARRETRA.</param>
    /// <param name="localPath">The local path to the file on the PC.</param>
    /// <param name="mode">The transfer mode.</param>
    /// <param name="count">Number of lines or bytes to retrieve.</param>
    public void GetPartialFile(string remotePath, string localPath, Server.eTransferMode mode, long count)
    {
      bool fMVS = (this.m_FileSystem == Server.eFileSystem.MVS);
      GARRETRAFileTransfer garretraFileTransfer;
      if (mode == Server.eTransferMode.Binary)
        garretraFileTransfer = new GARRETRABinaryTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      else
        garretraFileTransfer = new GARRETRATextTransfer(this.m_IOMFileService, fMVS, m_TransferProgressEventHandler, m_TransferProgressData);
      garretraFileTransfer.GetPartialFile(remotePath, localPath, count);
    }

    /// <summary>
    /// Returns a list from the given MVS file sys of all identified bound libraries
    /// </summary>
    /// <param name="path">The path to list.</param>
    /// <returns>The names of the bound libraries found under the path.</returns>
    public List<string> GetBoundLibraries(string path)
    {
      if (this.m_FileSystem != Server.eFileSystem.MVS)
        throw new InvalidOperationException("Bound Libraries only valid for classic MVS filesystem");

      if (s_BLCache.ContainsKey(path))
        return s_BLCache[path];

      GARRETRA.FileServiceListFilesMode listFilesMode = GARRETRA.FileServiceListFilesMode.fileServiceRestrictLoads;
      System.Array names, typeNames;
      System.Array typeCategories, engines;
      System.Array modTimes;
      System.Array mask = System.Array.CreateInstance(typeof(Boolean), 6);
      for (int i = 0; i < 5; i++)
        mask.SetValue(true, i);
      mask.SetValue(false, 5);

      string modPath;

      long[] sizes;
      try
      {
        GARRETRA.EC.Directory.Model.GARRETRAFileService.ListFiles(m_IOMFileService, path, listFilesMode, ref mask, out modPath, out names, out typeNames, out typeCategories, out sizes, out modTimes, out engines);
      }
      catch (Exception e)
      {
        throw new SDSException(eErrorCode.GARRETRAOperation, e);
      }

      // Now parse the results
      List<string> bls = new List<string>();
      int nItems = names.Length;
      for (int i = 0; i < nItems; i++)
      {
        if (((GARRETRA.FileServiceTypeCategory)typeCategories.GetValue(i)) == FileServiceTypeCategory.fileServicePartitionedData && ((string)typeNames.GetValue(i)) == "SASBOUND")
          bls.Add((string)names.GetValue(i));
      }
      s_BLCache[path] = bls;
      return bls;
    }

    /// <summary>
    /// File/Folder System being managed by the File Service.  What is more 
    /// controllable from the service side than inside each child object? - this
    /// way all objects have easy access to the FS behavior
    /// </summary>
    public Server.eFileSystem FileSystem
    {
      get { return this.m_FileSystem; }
    }

    /// <summary>
    /// Handler that receives transfer progress notifications.
    /// </summary>
    internal TransferProgressEventHandler TransferProgressEventHandler
    {
      get { return m_TransferProgressEventHandler; }
      set
      {
        if (m_TransferProgressEventHandler != value)
          m_TransferProgressEventHandler = value;
      }
    }

    /// <summary>
    /// Data passed along with transfer progress notifications.
    /// </summary>
    internal Object TransferProgressData
    {
      get { return m_TransferProgressData; }
      set
      {
        if (m_TransferProgressData != value)
          m_TransferProgressData = value;
      }
    }
    #endregion

    #region Protected methods
    /// <summary>
    /// Chooses the list mode for a path and, for a bare drive name
    /// ending in ':', appends a backslash so the drive is listed.
    /// 
    /// There is an extra aspect related to the . and $ list commands which
    /// is used for getting initialization data or root data.
    /// </summary>
    /// <param name="path">The path to query over (ref because it may need to be transformed)</param>
    /// <returns>A result conversion flag that expresses the list directory type</returns>
    static private GARRETRA.FileServiceListFilesMode PrepareListFilesCall(ref string path)
    {
      GARRETRA.FileServiceListFilesMode listFilesMode;
      switch (path)
      {
        case ".":
          listFilesMode = GARRETRA.FileServiceListFilesMode.fileServiceListEntryAndSubEntries;
          break;
        case "$":
          listFilesMode = GARRETRA.FileServiceListFilesMode.fileServiceListAll;
          break;
        default:
          listFilesMode = GARRETRA.FileServiceListFilesMode.fileServiceRestrictLoads;
          // Even though MSFT says that C:\ is invalid, \ is the only path that
          // gets the drive really (a x: call), so we depend on the \ to exist after the : to map right...
          path = path.EndsWith(":", System.StringComparison.OrdinalIgnoreCase) ? path + '\\' : path;
          break;
      }
      return listFilesMode;
    }
    #endregion

    #region Private methods
    // This little helper converts an OS name into a path that we can call list on
    static private string ConvertPathToPDS(string inPath)
    {
      // look for member name
      int sep = inPath.IndexOf('/');
      if (sep != -1)
      {
        // convert path in form of a.b.c/d to form of a.b.c(d) for member specified...
        return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}({1})", inPath.Substring(0, sep), inPath.Substring(sep + 1));
      }
      return inPath;
    }
    #endregion
  }
}
