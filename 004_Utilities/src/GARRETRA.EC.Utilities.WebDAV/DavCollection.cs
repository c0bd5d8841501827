/*
 * Makes each collection href end in a slash before passing it to the shared resource helpers, and
 * moves files with PUT and GET requests built from a DavContext. Listing runs a Depth 1 PROPFIND
 * and sorts the multistatus responses into files or collections by whether they carry a collection
 * resource type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Contains static methods for working with WebDAV collections and moving files between them and local drives.
    /// </summary>
    public static class DavCollection
    {
        /// <summary>Returns the href of a collection ending with a slash.</summary>
        public static string GetNormalizedHref(string href)
        {
            return href.EndsWith("/", StringComparison.Ordinal) ? href : href + "/";
        }

        public static bool Exists(string href, DavContext context)
        {
            return DavResource.InternalExists(GetNormalizedHref(href), context);
        }

        public static DavCollectionInfo CreateCollectionInfo(string href, DavContext context)
        {
            string normalized = GetNormalizedHref(href);
            context.CreateRequest(normalized, DavMethods.MKCOL).ExecuteIgnoreResponse();
            return new DavCollectionInfo(normalized, context);
        }

        public static void Delete(string href, DavContext context)
        {
            DavFile.InternalDeleteFile(GetNormalizedHref(href), context);
        }

        public static void Move(string sourceHref, string destinationHref, DavContext context)
        {
            // Both hrefs are normalized, so source and destination are addressed as collections.
            DavResource.InternalMove(GetNormalizedHref(sourceHref), GetNormalizedHref(destinationHref), false, context);
        }

        /// <summary>Returns the hrefs of the files in the collection.</summary>
        public static string[] GetFiles(string href, DavContext context)
        {
            return GetMembers(href, context, false);
        }

        /// <summary>Returns the hrefs of the collections in the collection.</summary>
        public static string[] GetCollections(string href, DavContext context)
        {
            return GetMembers(href, context, true);
        }

        /// <summary>Uploads a local file to davHref; a davHref ending with a slash receives the file under its own name.</summary>
        public static void CopyFileToDav(string localPath, string davHref, DavContext context)
        {
            // When the href names a folder, the local file's name is appended, so "C:\tmp\r.csv"
            // sent to ".../out/" goes to ".../out/r.csv".
            if (davHref.EndsWith("/", StringComparison.Ordinal))
                davHref = DavPath.Combine(davHref, Path.GetFileName(localPath));

            // The local file stays open until the PUT has run.
            using (Stream content = File.OpenRead(localPath))
                context.CreateRequest(davHref, DavMethods.PUT).ExecuteIgnoreResponse(new StreamRequestBodyWriter(content));
        }

        /// <summary>Downloads the file at davHref to localPath.</summary>
        public static void CopyFileToLocal(string davHref, string localPath, DavContext context)
        {
            DavRequest request = context.CreateRequest(davHref, DavMethods.GET);
            // File.Create replaces any existing local file; the response body is copied as raw
            // bytes.
            using (WebResponse response = request.Request.GetResponse())
            using (Stream input = response.GetResponseStream())
            using (Stream output = File.Create(localPath))
                input.CopyTo(output);
        }

        private static string[] GetMembers(string href, DavContext context, bool fCollections)
        {
            Uri baseUri = new Uri(GetNormalizedHref(href));
            DavRequest request = context.CreateRequest(baseUri.AbsoluteUri, DavMethods.PROPFIND);
            // Depth 1 asks for the collection and its direct children only, not deeper levels.
            request.Request.Headers.Add("Depth", "1");
            var doc = (XmlDocument)request.Execute(new XmlRequestBodyWriter(DavResource.InternalExistsRequestBodyWriter));

            var ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("D", "DAV:");
            var members = new List<string>();
            foreach (XmlNode response in doc.SelectNodes("/D:multistatus/D:response", ns))
            {
                // Hrefs in the response may be relative, so they are resolved against the
                // collection's URI before they are compared.
                Uri member = new Uri(baseUri, response.SelectSingleNode("D:href", ns).InnerText);
                bool isCollection = response.SelectSingleNode(".//D:resourcetype/D:collection", ns) != null;
                // Depth 1 also returns the collection itself, and comparing paths without the
                // trailing slash drops that entry. Listing "/dav/a/" therefore skips "/dav/a" or
                // "/dav/a/" but keeps "/dav/a/b.txt".
                if (isCollection == fCollections && member.AbsolutePath.TrimEnd('/') != baseUri.AbsolutePath.TrimEnd('/'))
                    members.Add(member.AbsoluteUri);
            }
            return members.ToArray();
        }
    }
}
