/*
 * Holds the credentials and connection settings that every DavRequest is built from, and gives
 * file and collection infos a shared base that keeps an href together with its context.
 */
using System.Net;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Supplies the properties used to construct WebDAV requests.
    /// </summary>
    public class DavContext
    {
        public DavContext(ICredentials credentials)
        {
            Credentials = credentials;
            UserAgent = "GARRETRA.EC.Utilities.WebDAV";
        }

        public ICredentials Credentials { get; set; }
        public string UserAgent { get; set; }
        /// <summary>
        /// Both flags start as false, since the constructor does not set them.
        /// </summary>
        public bool Expect100Continue { get; set; }
        public bool UseNagleAlgorithm { get; set; }

        public DavRequest CreateRequest(string href, string method)
        {
            return new DavRequest(href, method, this);
        }
    }

    /// <summary>
    /// Base of the WebDAV file and collection infos.
    /// </summary>
    public abstract class DavResourceInfo
    {
        protected DavResourceInfo(string href, DavContext context)
        {
            Href = href;
            Context = context;
        }

        public string Href { get; private set; }
        public DavContext Context { get; private set; }

        public virtual bool Exists
        {
            // Asks the server on every read; the result is not stored.
            get { return DavResource.InternalExists(Href, Context); }
        }

        public virtual string Name
        {
            // Trailing slashes are removed first, so a collection "…/reports/" is named "reports".
            get { return DavPath.GetFileName(Href.TrimEnd('/')); }
        }

        public virtual string FullName
        {
            get { return Href; }
        }
    }

    /// <summary>
    /// A WebDAV collection.
    /// </summary>
    public class DavCollectionInfo : DavResourceInfo
    {
        public DavCollectionInfo(string href, DavContext context) : base(href, context)
        {
        }
    }
}
