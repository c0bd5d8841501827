/*
 * Implements IContentService over WebDAV. Each sbip becomes a URL by prefixing the root URI, and
 * the WebDAV helper classes then check, move, delete, upload or download at that URL. Rename and
 * delete first test existence, and only log when the target is missing. Uploads create any missing
 * parent collections one level at a time before copying the file. Folder listings turn the
 * returned URLs back into sbips by stripping the root.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Reflection;
using log4net;

using GARRETRA.EC.Utilities.WebDAV;

namespace GARRETRA.EC.Directory.Model
{
	[GARRETRA.EC.Utilities.CompassLogger]
	public class DAVContentService : IContentService
	{
		/// <summary>
		/// contentRoot must be non-null, since its AbsoluteUri is read for logging before it is
		/// stored.
		/// </summary>
		public DAVContentService( Uri contentRoot )
		{
		    s_Logger.InfoFormat( "Creating DAVContentService with content root = \"{0}\"", contentRoot.AbsoluteUri );
		    m_uriRoot = contentRoot;
		}
		
		#region IContentService Methods
		
		public void RenameFolder(String sbip, String newName)
		{
		    s_Logger.DebugFormat( "RenameFolder( \"{0}\", \"{1}\" )", sbip, newName );
		    String davPath = PathFromSBIP( sbip );
		    if ( DavCollection.Exists( davPath, DavContext ) )
		    {
		        // The renamed folder keeps its parent: sbip "/a/b" with newName "c" becomes "/a/c"
		        // under the root.
		        String newDavPath = PathFromSBIP( ParentSBIP(sbip) + "/" + newName );
		        s_Logger.DebugFormat( "Attempting to rename DAV folder: DAV path = \"{0}\", new path = \"{1}\"", davPath, newDavPath );
		        DavCollection.Move( davPath, newDavPath, DavContext );
		        s_Logger.InfoFormat( "Renamed DAV folder: DAV path = \"{0}\", new path = \"{1}\"", davPath, newDavPath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "DavPath \"{0}\" did not exist.", davPath );
		    }
		}
		
		public void RenameItem(String sbip, String newName)
		{
		    s_Logger.DebugFormat( "RenameItem( \"{0}\", \"{1}\" )", sbip, newName );
		    String davPath = PathFromSBIP( sbip );
		    if ( DavFile.Exists( davPath, DavContext ) )
		    {
		        // Keeps the suffix from the last '(' onward, so "/a/rep(pdf)" renamed to "x"
		        // becomes "/a/x(pdf)". An sbip with no '(' makes Substring throw.
		        String newDavPath = PathFromSBIP( ParentSBIP(sbip) + "/" + newName + sbip.Substring( sbip.LastIndexOf( '(' ) ) );
		        s_Logger.DebugFormat( "Attempting to renaming DAV file: DAV path = \"{0}\", new path = \"{1}\"", davPath, newDavPath );
		        DavFile.Move( davPath, newDavPath, DavContext );
		        s_Logger.InfoFormat( "Renamed DAV file: DAV path = \"{0}\", new path = \"{1}\"", davPath, newDavPath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "DavPath \"{0}\" did not exist.",  davPath );
		    }
		}
		
		public void DeleteFolder(String sbip)
		{
		    s_Logger.DebugFormat( "DeleteFolder( \"{0}\")", sbip );
		    DavContext context = DavContext;
		    String davPath = PathFromSBIP( sbip );
		    if ( DavCollection.Exists( davPath, context ) )
		    {
		        s_Logger.InfoFormat( "Attempting to delete DAV folder: DAV path = \"{0}\"", davPath );
		        DavCollection.Delete( davPath, context );
		        s_Logger.InfoFormat( "Deleted DAV folder: DAV path = \"{0}\"", davPath );
		    }
		    else
		    {
		        s_Logger.DebugFormat("DavPath \"{0}\" did not exist.", davPath );
		    }
		}
		
		public void DeleteItem(String sbip)
		{
		    s_Logger.DebugFormat( "DeleteItem( \"{0}\")", sbip );
		    DavContext context = DavContext;
		    String davPath = PathFromSBIP( sbip );
		    if ( DavFile.Exists( davPath, context ) )
		    {
		        s_Logger.InfoFormat( "Attempting to delete DAV file: DAV path = \"{0}\"", davPath );
		        DavFile.Delete( davPath, context );
		        s_Logger.InfoFormat( "Deleted DAV file: DAV path = \"{0}\"", davPath );
		    }
		    else
		    {
		        s_Logger.DebugFormat( "DavPath \"{0}\" did not exist.", davPath );
		    }
		}

		/// <summary>
		/// Parent collections are made first so the copy has a target folder, then the local file
		/// at contentPath is copied to the sbip's URL.
		/// </summary>
		public void CreateOrUpdateItem(String sbip, String contentPath)
		{
		    s_Logger.DebugFormat( "CreateOrUpdateItem(\"{0}\", \"{1}\")", sbip, contentPath );
		    DavContext context = DavContext;
		    String davPath = PathFromSBIP( sbip );
		
		    String folderSBIP = ParentSBIP( sbip );
		    s_Logger.DebugFormat( "Confirming that parent sbip exists: \"{0}\"", folderSBIP );
		    // Splitting "/a/b" gives "", "a" and "b". Empty segments are skipped, so the loop
		    // checks root/a and then root/a/b, creating each missing collection from the top down
		    // so every collection is made after its parent.
		    String[] pathSegs = folderSBIP.Split( new char[] { '/' } );
		    String testPath = m_uriRoot.ToString();
		    for ( int i = 0; i < pathSegs.Length; i++ )
		    {
		        if ( !String.IsNullOrEmpty( pathSegs[i] ) )
		        {
		            testPath += "/" + pathSegs[i];
		            if ( !DavCollection.Exists( testPath, DavContext ) )
		            {
		                s_Logger.DebugFormat( "Creating sbip \"{0}\"", testPath );
		                DavCollection.CreateCollectionInfo( testPath, DavContext );
		            }
		            else
		            {
		                s_Logger.DebugFormat( "Sbip \"{0}\" already exists.", testPath );
		            }
		        }
		    }
		
		    s_Logger.InfoFormat( "Attempting to copy content to DAV: davPath = \"{0}\", contentPath = \"{1}\"", davPath, contentPath );
		    DavFile.CopyFileToDav( contentPath, davPath, context );
		    s_Logger.DebugFormat( "Copied content to DAV: davPath = \"{0}\", contentPath = \"{1}\"", davPath, contentPath );

		}
		
		public void DownloadItemToPath(String sbip, String destPath)
		{
		    s_Logger.DebugFormat( "DownloadItemToPath( \"{0}\", \"{1}\" )", sbip, destPath );
		    DavContext context = DavContext;
		    String davPath = PathFromSBIP( sbip );
		    s_Logger.DebugFormat( "Attempting to download DAV content: DAV path = \"{0}\", destination = \"{1}\"", davPath, destPath );
		    DavFile.CopyFileToLocal( davPath, destPath, context );
		    s_Logger.DebugFormat( "Downloaded DAV content: DAV path = \"{0}\", destination = \"{1}\"", davPath, destPath );
		}
		
		/// <summary>
		/// When both kinds are requested, files are listed before folders. Each returned URL is
		/// mapped back to an sbip.
		/// </summary>
		public ReadOnlyCollection<String> FolderContents(String sbip, eContentType typesToInclude)
		{
		    s_Logger.DebugFormat( "GetFolderContents( \"{0}\" )", sbip );
		    List<String> fileNames = new List<String>();
		    DavContext context = DavContext;
		    String davPath = PathFromSBIP( sbip );
		    if ( typesToInclude == eContentType.Both || typesToInclude == eContentType.Files )
		    {
				String[] files = DavCollection.GetFiles( davPath, context );
				foreach ( String file in files )
				{
				    fileNames.Add( SBIPFromPath( file ) );
				}
		    }
		
		    if ( typesToInclude == eContentType.Both || typesToInclude == eContentType.Folders )
		    {
				String[] folders = DavCollection.GetCollections( davPath, context );
				foreach ( String folder in folders )
				{
					fileNames.Add( SBIPFromPath( folder ) );
				}
			}
			
			return fileNames.AsReadOnly();
		}

		#endregion IContentService Methods
		
		#region Private Properties  
		
		/// <summary>
		/// Each read builds a new DavContext, so every call, including each existence check in the
		/// upload loop, uses its own context.
		/// </summary>
		private static DavContext DavContext
		{
		    get { return new DavContext( new NetworkCredential( "", "" ) ); }
		}
		
		#endregion private Properties
		
		#region Private Helper Functions

		/// <summary>
		/// The sbip is appended straight to the root's AbsoluteUri with no separator added, so an
		/// sbip such as "/a/b" supplies the slash itself.
		/// </summary>
		private string PathFromSBIP( String sbip )
		{
			String path = sbip;
			path = m_uriRoot.AbsoluteUri + path;
			s_Logger.DebugFormat( "Sbip \"{0}\" maps to DAV path \"{1}\"", sbip, path );
			return path;
	    }
	    
	    /// <summary>
	    /// Inverse of PathFromSBIP: strips the root prefix, compared ignoring case. A URL that does
	    /// not start with the root is returned unchanged.
	    /// </summary>
	    private String SBIPFromPath( String path )
	    {
			String sbip = path;
			if ( sbip.StartsWith( m_uriRoot.AbsoluteUri, StringComparison.OrdinalIgnoreCase ) )
			{
				sbip = sbip.Remove( 0, m_uriRoot.AbsoluteUri.Length );
			}
			s_Logger.DebugFormat( "DAV path \"{0}\" maps to sbip \"{1}\"", path, sbip );
			return sbip;
	    }

		/// <summary>
		/// Takes everything before the last '/': "/a/b" gives "/a" and "/a" gives "". An sbip
		/// without '/' makes Substring throw.
		/// </summary>
		private static String ParentSBIP( String sbip )
		{
		    String folder = sbip.Substring( 0, sbip.LastIndexOf( '/' ) );
		    s_Logger.DebugFormat( "Parent sbip of sbip \"{0}\" is \"{1}\"", sbip, folder );
		    return folder;
		}
		#endregion Private Helper Functions

		#region Private Data Members

		private Uri m_uriRoot;
		private static readonly ILog s_Logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		#endregion Private Data Members
	}
}
