/*
 * Gathers WebDAV definitions: a contract and a delegate for writing a request body, a
 * file-or-collection resource kind, and string constants for request methods and DAV property
 * names.
 */
using System.IO;
using System.Net;
using System.Xml;
namespace GARRETRA.EC.Utilities.WebDAV
{
	public interface IDavRequestBodyWriter
	{
		/// <summary>
		/// Receives the outgoing request so the implementation can write the body into it; nothing
		/// is returned.
		/// </summary>
		void Write(HttpWebRequest request);
	}

	/// <summary>
	/// Lets callers emit a body as XML elements through the supplied writer without touching the
	/// request stream.
	/// </summary>
	public delegate void RequestBodyXmlWriter(XmlTextWriter xmlWriter);

	public enum DavResourceInfoType
	{
		File,
		Collection
	}

	internal static class DavMethods
	{
		public const string COPY = "COPY";
		public const string DELETE = "DELETE";
		public const string GET = "GET";
		public const string HEAD = "HEAD";
		public const string LOCK = "LOCK";
		public const string MOVE = "MOVE";
		public const string MKCOL = "MKCOL";
		public const string OPTIONS = "OPTIONS";
		public const string POST = "POST";
		public const string PROPFIND = "PROPFIND";
		public const string PROPPATCH = "PROPPATCH";
		public const string PUT = "PUT";
		public const string SEARCH = "SEARCH";
		public const string TRACE = "TRACE";
		public const string UNLOCK = "UNLOCK";
	}

	/// <summary>
	/// Local element names only; the DAV: namespace is not part of these strings.
	/// </summary>
	internal static class DavProperties
	{
		public const string CREATIONDATE = "creationdate";
		public const string DISPLAYNAME = "displayname";
		public const string GETCONTENTLANGUAGE = "getcontentlanguage";
		public const string GETCONTENTLENGTH = "getcontentlength";
		public const string GETCONTENTTYPE = "getcontenttype";
		public const string GETETAG = "getetag";
		public const string GETLASTMODIFIED = "getlastmodified";
		public const string RESOURCETYPE = "resourcetype";
		public const string LOCKDISCOVERY = "lockdiscovery";
		public const string SOURCE = "source";
		public const string SUPPORTEDLOCK = "supportedlock";
	}
}
