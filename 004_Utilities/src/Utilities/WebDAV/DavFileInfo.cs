using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Provides properties and instance methods for working with WebDAV files.
    /// </summary>
    public class DavFileInfo : DavResourceInfo
    {
        /// <summary>
        /// Initializes a new instance of the DavFileInfo class, which contains properties and instance methods for working with WebDAV files.
        /// </summary>
        public DavFileInfo(string href, DavContext context) : base(href, context)
        {
        }

        /// <summary>
        /// Gets the collection that contains this file.
        /// </summary>
        public DavCollectionInfo Collection
        {
            get
            {
                var uri = new Uri(this.Href);
                var builder = new UriBuilder(uri.Scheme, uri.Host, uri.Port, Path.GetDirectoryName(uri.AbsolutePath));
                return new DavCollectionInfo(builder.Uri.AbsoluteUri, Context);
            }
        }

        /// <summary>
        /// A string that represents the normalized name of the collection that contains this file.
        /// </summary>
        public string CollectionName
        {
            get
            {
                var uri = new Uri(this.Href);
                var builder = new UriBuilder(uri.Scheme, uri.Host, uri.Port, Path.GetDirectoryName(uri.AbsolutePath));
                return DavCollection.GetNormalizedHref(builder.Uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not a file exists.
        /// </summary>
        /// <returns>Returns true if the caller has permission to the file; otherwise, false.</returns>
        public override bool Exists
        {
            get { return DavResource.InternalExists(Href, Context); }
        }

        /// <summary>
        /// Gets the indicated file's size in bytes.
        /// </summary>
        public long Length
        {
            get
            {
                return Int64.Parse(DavResource.GetNamedProperty(Href, Context, "getcontentlength"), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Gets the name of the file without the href.
        /// </summary>
        public override string Name
        {
            get
            {
                var uri = new Uri(this.Href);
                if (uri.AbsolutePath.Equals("\\")) {
                    return string.Empty;
                }
                return Uri.UnescapeDataString(Path.GetFileName(uri.AbsolutePath));
            }
        }


        /// <summary>
        /// Gets the href of the file.
        /// </summary>
        public override string FullName
        {
            get
            {
                return this.Href;
            }
        }

        /// <summary>
        /// Copies the file to a new location, overwriting any existing file at that location.
        /// </summary>
        /// <remarks>Returns null.</remarks> 
        public DavFileInfo CopyTo(string destinationHref) {
            if (destinationHref == null) {
                throw new ArgumentNullException("destinationHref");
            }

            CopyTo(destinationHref, true);
            return null;
        }

        /// <summary>
        /// Copies the file to an existing location, overwriting the existing file if overwrite is set to true. A new DavFileInfo is returned that describes the new file.
        /// </summary>
        public DavFileInfo CopyTo(string destinationHref, bool overwrite) {
            if (destinationHref == null) {
                throw new ArgumentNullException("destinationHref");
            }

            if (!overwrite && DavFile.Exists(destinationHref, Context))
            {
                ResourceManager rm = new ResourceManager("GARRETRA.EC.Utilities.WebDAV.DavStrings"
                                                         , Assembly.GetExecutingAssembly());
                throw new IOException(string.Format(CultureInfo.InvariantCulture,
                    rm.GetString("DavException.EntryAlreadyExists"), rm.GetString("DavException.File"),
                    destinationHref));
            }

            DavFile.Copy(Href, destinationHref, Context);
            return new DavFileInfo(destinationHref, Context);
        }

        /// <summary>
        /// Sends a request to delete this file from a WebDAV server.
        /// </summary>
        public void Delete() {
            DavFile.Delete(Href, Context);
        }


        /// <summary>
        /// Moves this file to a new location.
        /// </summary>
        /// <param name="destinationHref">The new href of the file.</param>
        public void MoveTo(string destinationHref) {
            if (destinationHref == null) {
                throw new ArgumentNullException("destinationHref");
            }

            DavFile.Move(Href, destinationHref, Context);
        }

    }
}
