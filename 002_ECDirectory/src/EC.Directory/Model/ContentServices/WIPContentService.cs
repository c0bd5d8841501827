/*
 * Implements IContentService by forwarding each call to a remote DAV web-service proxy. The
 * constructor runs Init, which asks the broker's OMS provider for the secured URL of the DAV
 * service and attaches a policy holding the authentication manager's security assertion. Any
 * failure during this setup propagates out of the constructor. Rename, delete and upload first ask
 * the service whether the item or folder exists, and uploads choose create or update from that
 * answer. Dispose releases the proxy, and listing folder contents always throws
 * NotImplementedException.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Reflection;

using log4net;
using Microsoft.Web.Services3.Design;

using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.WebServices;

namespace GARRETRA.EC.Directory.Model
{
	[GARRETRA.EC.Utilities.CompassLogger]
	public class WIPContentService : IContentService, IDisposable
	{
		public WIPContentService( Broker broker )
		{
			// The broker is checked first because Init reads its MetadataManager and
			// AuthenticationManager.
			if ( broker == null ) { throw new ArgumentNullException( "broker" ); }
		    s_Logger.Info( "Creating WIPContentService" );
			m_Broker = broker;
			Init();
		}

		/// <summary>
		/// On the finalizer path, passes false so the managed proxy is not touched during
		/// finalization.
		/// </summary>
		~WIPContentService()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}
		
		/// <summary>
		/// m_fDisposed makes repeat calls no-ops. The proxy is disposed only on the explicit
		/// Dispose path.
		/// </summary>
		private void Dispose( bool disposing )
		{
		    s_Logger.InfoFormat( "Disposing of WIPContentService. disposing = {0}", disposing ? "true" : "false" );
			if ( !m_fDisposed )
			{
				m_fDisposed = true;

				if ( disposing && m_WIPDAVService != null ) { m_WIPDAVService.Dispose(); }
			}
		}

		private void Init()
		{
			// Guards against re-entry: an already built proxy is kept.
			if ( m_WIPDAVService != null ) { return; }
			try
			{
			    s_Logger.Info( "WIP DAV service initialization" );

				// Retrieve the OMS Provider.
				OMSProvider oms = m_Broker.MetadataManager.OMSProvider;

				if ( oms == null )
				{
					throw new MetadataException( Metadata.eErrorCode.NoProvider, "No OMSProvider is available" );
				}

				// Initialize the web service and point it at the URL provided by the OMS provider.
			    m_WIPDAVService = new DAVServiceProxy();
				// The URL is resolved by the OMS provider for DavServiceName, using the
				// authentication manager.
				m_WIPDAVService.Url = oms.GetSecuredServiceURI( DavServiceName, m_Broker.AuthenticationManager ).ToString();

				// The policy attaches the authentication manager's security assertion to the
				// proxy.
				Policy policy = new Policy();
				policy.Assertions.Add( m_Broker.AuthenticationManager.GetSecurityAssertion() );
				m_WIPDAVService.SetPolicy( policy );

			    s_Logger.Info( "WIP DAV service successfully initialized" );
			}
			catch ( Exception ex )
			{
			    s_Logger.Error( "Error initializing the DAV service.", ex );
				// Clears the half-built proxy before rethrowing, so the guard at the top of Init
				// does not treat it as initialized.
				m_WIPDAVService = null;
				throw;
			}
		}
		
		#region IContentService Methods

		public void RenameFolder( String sbip, String newName )
		{
		    s_Logger.DebugFormat( "RenameFolder( \"{0}\", \"{1}\" )", sbip, newName );
			if ( m_WIPDAVService.folderExists( sbip ) )
			{
			    s_Logger.DebugFormat( "Attempting to rename DAV folder: sbip = \"{0}\", new name = \"{1}\"", sbip, newName );
				m_WIPDAVService.renameFolder( sbip, newName );
			    s_Logger.InfoFormat( "Renamed DAV folder: sbip = \"{0}\", new name = \"{1}\"", sbip, newName );
			}
			else
			{
			    s_Logger.DebugFormat( "SBIP \"{0}\" did not exist.", sbip );
			}
		}

		public void RenameItem( String sbip, String newName )
		{
		    s_Logger.DebugFormat( "RenameItem( \"{0}\", \"{1}\" )", sbip, newName );
			if ( m_WIPDAVService.itemExists( sbip ) )
			{
			    s_Logger.DebugFormat( "Attempting to rename DAV item: sbip = \"{0}\", new name = \"{1}\"", sbip, newName );
				m_WIPDAVService.renameItem( sbip, newName );
			    s_Logger.InfoFormat( "Renamed DAV item: sbip = \"{0}\", new name = \"{1}\"", sbip, newName );
			}
			else
			{
			    s_Logger.DebugFormat( "SBIP \"{0}\" did not exist.", sbip );
			}
		}
		
		public void DeleteFolder( String sbip )
		{
		    s_Logger.DebugFormat( "DeleteFolder( \"{0}\" )", sbip );
			if ( m_WIPDAVService.folderExists( sbip ) )
			{
			    s_Logger.DebugFormat( "Attempting to delete DAV folder: sbip = \"{0}\"", sbip );
				m_WIPDAVService.deleteFolder( sbip );
			    s_Logger.InfoFormat( "Deleted DAV folder: sbip = \"{0}\"", sbip );
			}
			else
			{
			    s_Logger.DebugFormat( "SBIP \"{0}\" did not exist.", sbip );
			}
		}

		public void DeleteItem( String sbip )
		{
		    s_Logger.DebugFormat( "DeleteItem( \"{0}\" )", sbip );
			if ( m_WIPDAVService.itemExists( sbip ) )
			{
			    s_Logger.DebugFormat( "Attempting to delete DAV item: sbip = \"{0}\"", sbip );
				m_WIPDAVService.deleteItem( sbip );
			    s_Logger.InfoFormat( "Deleted DAV item: sbip = \"{0}\"", sbip );
			}
			else
			{
			    s_Logger.DebugFormat( "SBIP \"{0}\" did not exist.", sbip );
			}
		}

		public void CreateOrUpdateItem( String sbip, String contentPath )
		{
		    s_Logger.DebugFormat( "CreateOrUpdateItem(\"{0}\", \"{1}\")", sbip, contentPath );
			// A missing local file is reported as ArgumentException before any service call is
			// made.
			if (!System.IO.File.Exists( contentPath ) )
			{
				throw new ArgumentException( "Content does not exist at " + contentPath, "contentPath" );
			}
		    s_Logger.DebugFormat( "Reading content file at: {0}", contentPath );
			// The whole file is read into memory and sent in one call.
			byte[] data = System.IO.File.ReadAllBytes( contentPath );
			// Existence decides the call: createItem for a new sbip, updateItem for an existing
			// one.
			if ( !m_WIPDAVService.itemExists( sbip ) )
			{
			    s_Logger.DebugFormat( "DAV Item does not exist at {0}. Attempt to create new item.", sbip );
				m_WIPDAVService.createItem( sbip, data );
			}
			else
			{
			    s_Logger.DebugFormat( "DAV Item exists at {0}. Attempt to update item.", sbip );
				m_WIPDAVService.updateItem( sbip, data );
			}
		    s_Logger.Info( String.Format( CultureInfo.InvariantCulture, "\"{0}\" bytes written to DAV", data.Length ) );
		}

		public void DownloadItemToPath( String sbip, String destPath )
		{
		    s_Logger.DebugFormat( "DownloadItemToPath( \"{0}\", \"{1}\" )", sbip, destPath );
			byte[] content = m_WIPDAVService.getItem( sbip );
			// WriteAllBytes creates or overwrites destPath with the downloaded bytes.
			System.IO.File.WriteAllBytes( destPath, content );
		    s_Logger.InfoFormat( "\"{0}\" bytes retrieved from DAV to \"{1}\"", content.Length, destPath );
		}

		public ReadOnlyCollection<String> FolderContents( String sbip, eContentType typesToInclude )
		{
		    throw new NotImplementedException( "WIP Does not allow getting folder contents." );
		}

		#endregion IContentService Methods

		#region Private Data Members

		private const String DavServiceName = "DAVService";
		private DAVServiceProxy m_WIPDAVService;
		private Broker m_Broker;
		private bool m_fDisposed = false;
		private static readonly ILog s_Logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		#endregion Private Data Members
	}
}
