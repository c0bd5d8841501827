/*
 * Implements IContentService on the local file system. Each sbip becomes a path under m_RootPath
 * by turning '/' into the platform separator, and System.IO then renames, deletes, copies or lists
 * there. Rename and delete check existence first and only log when the target is missing. Folder
 * listings return full file-system paths rather than sbips.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
	[GARRETRA.EC.Utilities.CompassLogger]
	public class FileContentService : IContentService
	{
		public FileContentService( String rootPath )
		{
		    s_Logger.InfoFormat( "Creating FileContentService with content root = \"{0}\"", rootPath );
		    m_RootPath = rootPath;
		}
		
		#region IContentService Methods

		public void RenameFolder(String sbip, String newName)
		{
		    s_Logger.DebugFormat( "RenameFolder( \"{0}\", \"{1}\" )", sbip, newName );
		    String filePath = PathFromSBIP( sbip );
		    if ( System.IO.Directory.Exists( filePath ) )
		    {
		        // The folder stays in the same parent directory; only its last segment changes.
		        String newFolderPath = ParentPath( filePath ) + System.IO.Path.DirectorySeparatorChar + newName;
		        s_Logger.InfoFormat( "Renaming folder: path = \"{0}\", new name = \"{1}\"", filePath, newName );
				System.IO.Directory.Move( filePath, newFolderPath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "File path \"{0}\" did not exist.", filePath );
		    }
		}
		
		public void RenameItem(String sbip, String newName)
		{
		    s_Logger.DebugFormat( "RenameItem( \"{0}\", \"{1}\" )", sbip, newName );
		    String filePath = PathFromSBIP( sbip );
			// Add on extension to the new name
			int pos = sbip.LastIndexOf( '(' );
			// Assumes the sbip ends with "(ext)". For "/a/rep(pdf)", pos is 6 and the length is 11
			// - 6 - 2 = 3, giving "pdf" without the parentheses, which are added back below.
			String extension = sbip.Substring( pos + 1, sbip.Length - pos - 2 ); 
			// If the item does exist, then create the new file path, and rename the item
		    if ( System.IO.File.Exists( filePath ) )
		    {
		        String newFilePath = ParentPath( filePath ) + System.IO.Path.DirectorySeparatorChar + newName + "(" + extension + ")";
		        s_Logger.InfoFormat( "Renaming file: path = \"{0}\", new name = \"{1}\"", filePath, newName );
		        System.IO.File.Move( filePath, newFilePath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "File path \"{0}\" did not exist.", filePath );
		    }
		}

		public void DeleteFolder(String sbip)
		{
		    String filePath = PathFromSBIP( sbip );
		    if ( System.IO.Directory.Exists( filePath ) )
		    {
		        s_Logger.InfoFormat( "Deleting folder: path = \"{0}\"", filePath );
		        // Non-recursive: a folder that still has contents makes Directory.Delete throw
		        // IOException.
		        System.IO.Directory.Delete( filePath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "File path \"{0}\" did not exist.", filePath );
		    }
		}

		public void DeleteItem(String sbip)
		{
		    String filePath = PathFromSBIP( sbip );
		    if ( System.IO.File.Exists( filePath ) )
		    {
		        s_Logger.InfoFormat( "Deleting file: File path = \"{0}\"", filePath );
		        System.IO.File.Delete( filePath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "File path \"{0}\" did not exist.", filePath );
		    }
		}

		public void CreateOrUpdateItem(String sbip, String contentPath)
		{
		    s_Logger.DebugFormat( "CreateOrUpdateItem(\"{0}\", \"{1}\")", sbip, contentPath );
		    String filePath = PathFromSBIP( sbip );
		
		    // Creates every missing parent directory and does nothing for ones that exist, so the
		    // copy below has a target folder.
		    System.IO.Directory.CreateDirectory( ParentPath( filePath ) );
		
		    s_Logger.InfoFormat( "Attempting to copy content to DAV: davPath = \"{0}\", contentPath = \"{1}\"", filePath, contentPath );
		    // Overwrite is true, so an existing item is replaced.
		    System.IO.File.Copy( contentPath, filePath, true );
		    s_Logger.DebugFormat( "Copied content to DAV: davPath = \"{0}\", contentPath = \"{1}\"", filePath, contentPath );
		}
		
		public void DownloadItemToPath(String sbip, String destPath)
		{
		    s_Logger.DebugFormat( "DownloadItemToPath( \"{0}\", \"{1}\" )", sbip, destPath );
		    String filePath = PathFromSBIP( sbip );
		    s_Logger.DebugFormat( "Attempting to download DAV content: DAV path = \"{0}\", destination = \"{1}\"", filePath, destPath );
		    // Overwrites destPath; a missing source item makes File.Copy throw.
		    System.IO.File.Copy( filePath, destPath, true );
		    s_Logger.DebugFormat( "Downloaded DAV content: DAV path = \"{0}\", destination = \"{1}\"", filePath, destPath );
		}
		
		public ReadOnlyCollection<String> FolderContents(String sbip, eContentType typesToInclude)
		{
		    s_Logger.DebugFormat( "GetFolderContents( \"{0}\" )", sbip );
		    List<String> fileNames = new List<String>();
		    String filePath = PathFromSBIP( sbip );
		    // When both kinds are requested, files come before folders.
		    if ( typesToInclude == eContentType.Both || typesToInclude == eContentType.Files )
		    {
				String[] files = System.IO.Directory.GetFiles( filePath );
				fileNames.AddRange( files );
		    }
		
		    if ( typesToInclude == eContentType.Both || typesToInclude == eContentType.Folders )
		    {
				String[] folders = System.IO.Directory.GetDirectories( filePath );
				fileNames.AddRange( folders );
			}
			
			return fileNames.AsReadOnly();
		}
		#endregion IContentService Methods

		#region Private Helper Functions
		private String PathFromSBIP( String sbip )
		{
		    // Root and sbip are joined directly: with root "C:\content" on Windows, "/a/rep(pdf)"
		    // maps to "C:\content\a\rep(pdf)".
		    String path = sbip.Replace( '/', System.IO.Path.DirectorySeparatorChar );
		    path = m_RootPath + path;
		    s_Logger.DebugFormat( "Sbip \"{0}\" maps to File path \"{1}\"", sbip, path );
		    return path;
		}
		
		private static String ParentPath( String filePath )
		{
		    // Cuts at the last separator, so a path without one makes Substring throw.
		    String folder = filePath.Substring( 0, filePath.LastIndexOf( System.IO.Path.DirectorySeparatorChar ) );
		    s_Logger.DebugFormat( "Parent path of path \"{0}\" is \"{1}\"", filePath, folder );
		    return folder;
		}
		#endregion Private Helper Functions

		#region Private Data Members
		private String m_RootPath;
		private static readonly ILog s_Logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );
		#endregion Private Data Members
	}
}
