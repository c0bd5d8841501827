using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Contains static methods for working with files stored in WebDAV collections.
    /// </summary>
    public static class DavFile
    {
        /// <summary>
        /// Copies a file from source to destination, overwriting any file at the destination.
        /// </summary>
        /// <param name="sourceHref">Uri to the source file.</param>
        /// <param name="destinationHref">Uri to the destination.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        public static void Copy(string sourceHref, string destinationHref, DavContext context)
        {
            if (sourceHref == null) 
            {
                throw new ArgumentNullException("sourceHref");
            }
            if (destinationHref == null) 
            {
                throw new ArgumentNullException("destinationHref");
            }
            if (context == null) 
            {
                throw new ArgumentNullException("context");
            }

            Copy(sourceHref, destinationHref, context, true);
        }
        
        /// <summary>
        /// Copies a file from source to destination.
        /// </summary>
        /// <param name="sourceHref">Uri to the source file.</param>
        /// <param name="destinationHref">Uri to the destination.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        /// <param name="overwrite">True if an existing file should be overwritten.</param>
        /// <exception cref="IOException">Thrown if a file exists at destinationHref and overwrite is false.</exception>
        public static void Copy(string sourceHref, string destinationHref, DavContext context, bool overwrite)
        {
            if (sourceHref == null) {
                throw new ArgumentNullException("sourceHref");
            }
            if (destinationHref == null) {
                throw new ArgumentNullException("destinationHref");
            }
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            if(!overwrite)
            {
                if(DavResource.InternalExists(destinationHref, context))
                {
                    ResourceManager rm = new ResourceManager("GARRETRA.EC.Utilities.WebDAV.DavStrings"
                                                             , Assembly.GetExecutingAssembly());
                    throw new IOException(string.Format(CultureInfo.InvariantCulture,
                        rm.GetString("DavException.EntryAlreadyExists"), rm.GetString("DavException.File"),
                        destinationHref));
                }
            }
            InternalCopy( sourceHref, destinationHref, context, overwrite);
        }

        /// <summary>
        /// Copies a file from a local drive to a WebDAV collection.
        /// </summary>
        /// <param name="localPath">Path of the uploaded local file.</param>
        /// <param name="davHref">Uri to a collection that is the destination of the uploaded file.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        public static void CopyFileToDav(string localPath, string davHref, DavContext context)
        {
            if (davHref == null) {
                throw new ArgumentNullException("davHref");
            }
            if (localPath == null) {
                throw new ArgumentNullException("localPath");
            }
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            DavCollection.CopyFileToDav(localPath, davHref, context);
        }

        /// <summary>
        /// Copies a file from a WebDAV collection to a local drive.
        /// </summary>
        /// <param name="davHref">The downloaded file in the WebDAV collection.</param>
        /// <param name="localPath">The local path where the file will be saved.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        public static void CopyFileToLocal(string davHref, string localPath, DavContext context)
        {
            if (davHref == null) {
                throw new ArgumentNullException("davHref");
            }
            if (localPath == null) {
                throw new ArgumentNullException("localPath");
            }
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            DavCollection.CopyFileToLocal(davHref, localPath, context);
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="href">Uri of the file to delete.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        public static void Delete(string href, DavContext context)
        {
            if (href == null) {
                throw new ArgumentNullException("href");
            }

            if (context == null) {
                throw new ArgumentNullException("context");
            }
            
            InternalDeleteFile(href, context);
        }

        /// <summary>
        /// Returns a value that indicates whether the specified path refers to an existing file.
        /// </summary>
        /// <param name="href">Uri of the file to check.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        /// <returns>Returns true if the caller has permission to read the file; otherwise, false.</returns>
        public static bool Exists(string href, DavContext context)
        {
            if (href == null) {
                throw new ArgumentNullException("href");
            }

            if (context == null) {
                throw new ArgumentNullException("context");
            }

            return DavResource.InternalExists(href, context);
        }

        /// <summary>
        /// Moves a specified file to a new location.
        /// </summary>
        /// <param name="sourceHref">The Uri of the file to move.</param>
        /// <param name="destinationHref">The new Uri of the file to move.</param>
        /// <param name="context">WebDAV context that provides properties for constructing web requests.</param>
        public static void Move(string sourceHref, string destinationHref, DavContext context)
        {
            if (sourceHref == null) {
                throw new ArgumentNullException("sourceHref");
            }
            if (destinationHref == null) {
                throw new ArgumentNullException("destinationHref");
            }
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            try {
                DavResource.InternalMove(sourceHref, destinationHref, false, context);
            } catch (WebException ex) {
                HttpWebResponse response = (HttpWebResponse) ex.Response;
                if (response != null) {
                    switch (response.StatusCode) {
                        case HttpStatusCode.MovedPermanently:
                        case HttpStatusCode.PreconditionFailed:
                            throw new IOException(
                                string.Format(CultureInfo.InvariantCulture, DavStrings.GetString("DavException.EntryAlreadyExists"),
                                              DavStrings.GetString("DavException.File"), destinationHref));
                        case HttpStatusCode.BadGateway:
                            throw new IOException(DavStrings.GetString("DavException.MoveFailed.BadGateway"));
                        case HttpStatusCode.Forbidden:
                            throw new IOException(DavStrings.GetString("DavException.Move.Forbidden"));
                        case HttpStatusCode.Conflict:
                            throw new IOException(DavStrings.GetString("DavException.MoveFailed.Conflict"));
                    }
                }
                throw;
            }
        }

        internal static void InternalDeleteFile(string href, DavContext context)
        {
            DavRequest request = context.CreateRequest(href, "DELETE");
            try {
                request.ExecuteIgnoreResponse();
            } catch (WebException ex) {
                HttpWebResponse response = (HttpWebResponse) ex.Response;
                if (response == null) {
                    throw;
                }

                if (response.StatusCode == HttpStatusCode.NotFound) {
                    return;
                }

                throw;
            }
        }

        internal static void InternalCopy(string sourceHref, string destinationHref, DavContext context, bool overwrite)
        {
            DavRequest request = context.CreateRequest(sourceHref, "COPY");
            request.Request.Headers.Add("Overwrite", overwrite ? "T" : "F");
            request.Request.Headers.Add("Destination", destinationHref);
            request.ExecuteIgnoreResponse();
        }
    }
}
