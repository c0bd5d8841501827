/*
 * Holds a node's login settings read from XML and runs its sign-in. PreLogin decides, per login
 * mode, whether the login comes from the cache, a one-time token or a user prompt. PostLogin then
 * stores a successful new or changed login when the login's flags allow it. Both take the Login by
 * ref, so the caller's variable may end up holding a different object. Both go through the
 * broker's AuthenticationManager, and m_AuthDomain identifies the domain whose logins are fetched,
 * prompted and reported.
 */
using System;
using System.Reflection;
using System.Xml;

using log4net;

using GARRETRA.EC.Directory.Metadata;

namespace GARRETRA.EC.Directory.Model
{
	public abstract class Connectable : Base
	{
		#region Connectable Constructors

		protected Connectable() { }
		protected Connectable( string name, string displayName, Base parent, eNodeType nodeType )
			: base( name, displayName, parent, nodeType )
		{
		}

		/// <summary>
		/// Reads login settings from the child elements of the last top-level node in m_XML.
		/// Unknown elements are ignored, and AuthDomain or Options elements without text keep the
		/// field defaults.
		/// </summary>
		protected Connectable( string xml, Base parent, eNodeType nodeType )
			: base( xml, parent, nodeType )
		{
			XmlNodeList nodes = m_XML.LastChild.ChildNodes;
			foreach ( XmlNode node in nodes )
			{
				switch ( node.Name )
				{
					// Parsed ignoring case, so "cache" gives eLoginMode.Cache. A name that is not
					// in eLoginMode makes Enum.Parse throw.
					case "LoginMode":	m_LoginMode = (eLoginMode)Enum.Parse( typeof( eLoginMode ), node.FirstChild.Value, true ); break;
					case "AuthDomain": if ( node.FirstChild != null ) m_AuthDomain = node.FirstChild.Value; break;
					case "Options": if ( node.FirstChild != null ) m_Options = node.FirstChild.Value; break;
				}
			}
		}
		#endregion Connectable Constructors

		/// <summary>
		/// Returns false only when a prompt was shown and the user canceled it; otherwise it
		/// returns true with login ready to use. Example: in Cache mode with Result None and a
		/// cached login for m_AuthDomain, login is swapped for the cached one, no prompt is shown
		/// and true is returned.
		/// </summary>
		internal bool PreLogin( ref Login login )
		{
			switch ( m_LoginMode )
			{
				case eLoginMode.Cache:
					switch ( login.Result )
					{
						case Login.eResult.Failure: login.PromptRequired = true; break;
						case Login.eResult.Success: login.PromptRequired = false; break;
						// No earlier attempt has been made. Use the cached login for this domain
						// if one exists; otherwise start a New login so PostLogin can later create
						// it.
						case Login.eResult.None:
							Login l = m_Broker.AuthenticationManager.GetLogin( m_AuthDomain );
							if ( l != null )
							{
								login = l;
								login.PromptRequired = false;
								s_Logger.Info( String.Format( System.Globalization.CultureInfo.InvariantCulture, "  Retrieved login: AuthDomain = {0}, User = {1}", m_AuthDomain, login.Userid ) );
							}
							else
							{
								login = new Login( m_AuthDomain, Login.eState.New );
								login.PromptRequired = true;
							}
							break;
					}
					break;
				case eLoginMode.OTP:
					// The token's user and password are copied onto the existing login, and no
					// prompt follows.
					AuthToken t = m_Broker.AuthenticationManager.GetOTP( null );
					login.Userid = t.User;
					login.Password = t.Password;
					login.PromptRequired = false;
					break;
				case eLoginMode.Prompt:
					// Prompt again unless the previous attempt succeeded.
					login.PromptRequired = ( login.Result != Login.eResult.Success );
					break;
				case eLoginMode.None:
				case eLoginMode.Fixed:
				case eLoginMode.IWA:
					login.PromptRequired = false;
					break;
				default:
					InvalidOperationException ioEx = new InvalidOperationException( "Unexpected login mode" );
					ioEx.Data[ "m_LoginMode" ] = m_LoginMode;
					throw ioEx;
			}

			if ( login.PromptRequired )
			{
				// The current login is passed to PromptLogin and replaced by the one it returns,
				// so the values set above serve only as its input.
				login = m_Broker.AuthenticationManager.PromptLogin( Name, this.GetType().Name, login );
				if ( login.Status == Login.eState.Canceled )
				{
					s_Logger.Info( String.Format( System.Globalization.CultureInfo.InvariantCulture, "  Prompted login: AuthDomain = {0}, Canceled by user", m_AuthDomain ) );
					return false;
				}
				s_Logger.Info( String.Format( System.Globalization.CultureInfo.InvariantCulture, "  Prompted login: AuthDomain = {0}, User = {1}", m_AuthDomain, login.Userid ) );
				return true;
			}
			return true;
		}

		/// <summary>
		/// Stores a successful login through PutLogin: a New login only if its Allowed flags
		/// include Create, and a Modified one only if they include Update. Existing logins and
		/// failed results store nothing. Exceptions thrown inside the try block are caught and
		/// discarded, so this method never throws to its caller.
		/// </summary>
		internal void PostLogin( ref Login login )
		{
			try
			{
				switch ( login.Result )
				{
					case Login.eResult.Success:
						switch ( login.Status )
						{
							case Login.eState.New:
								if ( ( login.Allowed & Login.eOperations.Create ) != 0 )
								{
									m_Broker.AuthenticationManager.PutLogin( login );
									s_Logger.Info( String.Format( System.Globalization.CultureInfo.InvariantCulture, "Creating login: AuthDomain = {0}, User = {1}", m_AuthDomain, login.Userid ) );
								}
								break;
							case Login.eState.Modified:
								if ( ( login.Allowed & Login.eOperations.Update ) != 0 )
								{
									m_Broker.AuthenticationManager.PutLogin( login );
									s_Logger.Info( String.Format( System.Globalization.CultureInfo.InvariantCulture, "Updating login: AuthDomain = {0}, User = {1}", m_AuthDomain, login.Userid ) );
								}
								break;
						}
						break;
					case Login.eResult.Failure:
						switch ( login.Status )
						{
							case Login.eState.New: break;
							case Login.eState.Existing: break;
							case Login.eState.Modified: break;
						}
						break;
					default:
						InvalidOperationException ioEx = new InvalidOperationException( "Unexpected login result" ); 
						ioEx.Data[ "login.Result" ] = login.Result;
						throw ioEx;
				}
			}
			catch {}
		}

		#region Public Methods
		public eLoginMode LoginMode { get { return m_LoginMode; } set { m_LoginMode = value; } }
		#endregion Public Methods

		#region Connectable Data Members

		public enum eLoginMode { None, Cache, Fixed, IWA, OTP, Prompt };

		internal string m_Options;
		internal eLoginMode m_LoginMode;
		/// <summary>
		/// Domain used to look up, create and report logins when the XML gives no AuthDomain text.
		/// </summary>
		internal string m_AuthDomain = "DefaultAuth";
		internal Login m_Login = new Login();

		#endregion Connectable Data Members

		#region Connectable Static Data Members

		/// <summary>
		/// Logger named after the declaring type, Connectable.
		/// </summary>
		private static readonly ILog s_Logger = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		#endregion Connectable Static Data Members
	}
}
