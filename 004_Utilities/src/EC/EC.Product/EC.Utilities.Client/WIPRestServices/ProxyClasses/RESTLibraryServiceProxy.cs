/*
 * Queries a library service with HTTP GET and XML responses, passing the caller's cookie container
 * so the session goes with each request. The service URI is a template whose {object-id}
 * placeholder is replaced by the escaped object id before the call. One path reads the library's
 * own element and returns the first one found. The other appends /tables to the id and gathers
 * every table element in order. Both scan the stream node by node and lift matching elements whole
 * with XNode.ReadFrom.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using GARRETRA.EC.GARRETRAWebExtensions;
using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    public static class RESTLibraryServiceProxy
    {
        public static List<TableElement> RetrieveLibraryAssociatedTablesInfo(Uri libraryServiceUri, string objectId, CookieContainer sessionCookieContainer)
        {
            //Substitute the object-id with the correct values
            StringBuilder libraryServiceUriSpec = new StringBuilder(libraryServiceUri.OriginalString);
            // StringBuilder.Replace swaps every occurrence; for a template ending in
            // /libraries/{object-id} the result ends in /libraries/<escaped id>/tables, and a
            // template without the placeholder passes through unchanged.
            libraryServiceUriSpec.Replace("{object-id}", objectId.EscapeObjectIdForUrl() + "/tables");

            return RetrieveLibraryAssociatedTablesInfo(new Uri(libraryServiceUriSpec.ToString()), sessionCookieContainer);
        }

        /// <summary>
        /// Tables are added in response order with duplicates kept; an empty list comes back when
        /// no table element is present.
        /// </summary>
        public static List<TableElement> RetrieveLibraryAssociatedTablesInfo(Uri libraryAssociatedTablesInfoUri, CookieContainer sessionCookieContainer)
        {
            List<TableElement> tableElementCollection = new List<TableElement>();

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                       libraryAssociatedTablesInfoUri, WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        // ReadFrom already moves past the consumed element, so Read is called only
                        // when the current node is not a match.
                        while (!reader.EOF)
                        {
                            //Get each table values
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "table") // Parent node is: <tables>, child: <table>
                            {
                                XElement tableNode = XNode.ReadFrom(reader) as XElement;
                                TableElement tableElement = new TableElement(tableNode);
                                tableElementCollection.Add(tableElement);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
            }

            return tableElementCollection;
        }

        public static LibraryElement RetrieveLibraryInfo(Uri libraryServiceUri, string objectId, CookieContainer sessionCookieContainer)
        {
            //Substitute the object-id with the correct values
            StringBuilder libraryServiceUriSpec = new StringBuilder(libraryServiceUri.OriginalString);
            libraryServiceUriSpec.Replace("{object-id}", objectId.EscapeObjectIdForUrl());

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    new Uri(libraryServiceUriSpec.ToString()), WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            //Get the library values
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "library") // Parent node is: <library>
                            {
                                XElement libraryNode = XNode.ReadFrom(reader) as XElement;
                                // Returning from inside the using blocks still disposes the
                                // reader, stream and response; only the first library element is
                                // used, and null is returned below when none appears.
                                return new LibraryElement(libraryNode);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
