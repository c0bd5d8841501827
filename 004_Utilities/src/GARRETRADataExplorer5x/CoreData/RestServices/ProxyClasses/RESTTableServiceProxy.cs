namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    

    using GARRETRA.EC.GARRETRAWebExtensions;
    using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

    /// <summary>
    /// Proxy class for the Table API service
    /// </summary>
    public static class RESTTableServiceProxy
    {
        /// <summary>
        /// This method handles the call to retrieve all table metadata
        /// </summary>
        /// <param name="tableServiceUri">table service uri.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>List of TableElement</returns>
        public static List<TableElement> RetrieveAllTableInfo(Uri tableServiceUri, CookieContainer sessionCookieContainer)
        {
            List<TableElement> tableInfoList = new List<TableElement>();

            // OriginalString keeps the template exactly as given, so the literal {object-id}
            // placeholder can be found by Replace.
            StringBuilder tableService = new StringBuilder(tableServiceUri.OriginalString);
            // The leading slash is removed along with the placeholder, giving the collection
            // address. For example, "base/{object-id}" becomes "base".
            tableService.Replace("/{object-id}", String.Empty);

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                new Uri(tableService.ToString()),
                WebRequestMethod.GET,
                null,
                "application/xml",
                sessionCookieContainer))
            {
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (XmlReader xmlReader = XmlReader.Create(responseStream))
                    {
                        xmlReader.MoveToContent();
                        while (!xmlReader.EOF)
                        {
                            // Name is the qualified name, so an element written with a namespace
                            // prefix would not match. MoveToContent may leave the reader on the
                            // root, which is tested here too.
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "table")
                            {
                                // XNode.ReadFrom consumes the whole element and leaves the reader
                                // on the node after it, so this branch must not call Read as well.
                                // Doing so would skip a directly following table sibling. Any
                                // table nested inside a matched one is not listed separately.
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a TableElement instance
                                TableElement tableElement = new TableElement(xElement);
                                tableInfoList.Add(tableElement);
                            }
                            else
                            {
                                // Advances one node for everything that is not a table element.
                                // The loop ends when the reader reaches EOF.
                                xmlReader.Read();
                            }
                        }
                    }
                }
            }

            return tableInfoList;
        }

        /// <summary>
        /// This method handles the call to retrieve table columns metadata
        /// </summary>
        /// <param name="tableServiceUri">table service uri.</param>
        /// <param name="objectId">Id of the table object type</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>List of ColumnElement</returns>
        public static List<ColumnElement> RetrieveTableColumnsInfo(
            Uri tableServiceUri,
            string objectId,
            CookieContainer sessionCookieContainer)
        {
            StringBuilder tableService = new StringBuilder(tableServiceUri.OriginalString);
            // The slash before the placeholder is kept here, so "base/{object-id}" becomes
            // "base/<escaped id>/columns".
            tableService.Replace("{object-id}", objectId.EscapeObjectIdForUrl() + "/columns");

            // Call the other method that handles the XML reponse
            return RetrieveTableColumnsInfo(new Uri(tableService.ToString()), sessionCookieContainer);
        }

        /// <summary>
        /// This method specifically handles the REST response from the call to Table Service GET to retrive table columns metadata. 
        /// </summary>
        /// <param name="tableColumnsInfoUri">table columns info uri.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>List of ColumnElement</returns>
        public static List<ColumnElement> RetrieveTableColumnsInfo(Uri tableColumnsInfoUri, CookieContainer sessionCookieContainer)
        {
            List<ColumnElement> tableColumnsInfoList = new List<ColumnElement>();

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                tableColumnsInfoUri,
                WebRequestMethod.GET,
                null,
                "application/xml",
                sessionCookieContainer))
            {
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (XmlReader xmlReader = XmlReader.Create(responseStream))
                    {
                        xmlReader.MoveToContent();
                        while (!xmlReader.EOF)
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "column")
                            {
                                // ReadFrom already moves the reader past this column element, so
                                // only non-matching nodes call Read.
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a ColumnElement instance
                                ColumnElement columnElement = new ColumnElement(xElement);
                                tableColumnsInfoList.Add(columnElement);
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                }
            }

            return tableColumnsInfoList;
        }

        /// <summary>
        /// This method handles the call to retrieve table metadata
        /// </summary>
        /// <param name="tableServiceUri">table service uri.</param>
        /// <param name="objectId">Id of the table object type.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>A TableElement instance</returns>
        public static TableElement RetrieveTableInfo(Uri tableServiceUri, string objectId, CookieContainer sessionCookieContainer)
        {
            StringBuilder tableService = new StringBuilder(tableServiceUri.OriginalString);
            // Unlike the collection calls, the slash stays and only the placeholder is replaced by
            // the escaped id.
            tableService.Replace("{object-id}", objectId.EscapeObjectIdForUrl());

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                new Uri(tableService.ToString()),
                WebRequestMethod.GET,
                null,
                "application/xml",
                sessionCookieContainer))
            {
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (XmlReader xmlReader = XmlReader.Create(responseStream))
                    {
                        xmlReader.MoveToContent();
                        while (!xmlReader.EOF)
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "table")
                            {
                                // Returns the first table element found. Any later ones in the
                                // response are ignored, and the usings still dispose the reader,
                                // stream and response.
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a TableElement instance
                                TableElement tableElement = new TableElement(xElement);
                                return tableElement;
                            }

                            // No else is needed because the matching branch always returns.
                            xmlReader.Read();
                        }
                    }
                }
            }

            // Null, not an exception, when the response holds no table element.
            return null;
        }

        /// <summary>
        /// This method handles the call to retrieve table metadata
        /// </summary>
        /// <param name="tableServiceUri">table service uri.</param>
        /// <param name="objectIds">List of Ids of the table object type.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>A list of TableElement instances</returns>
        public static List<TableElement> RetrieveTableInfo(Uri tableServiceUri, string[] objectIds, CookieContainer sessionCookieContainer)
        {
            // A null or empty id array returns null rather than an empty list, so callers must
            // check for null.
            if (objectIds == null || objectIds.Length == 0)
            {
                return null;
            }

            List<TableElement> result = new List<TableElement>();

            // The first id is preceded by '?' and every later one by '&'. For ids "a" and "b",
            // "base/{object-id}" becomes "base?id=a&id=b". This assumes the template carries no
            // query string of its own.
            char g = '?';

            StringBuilder tableService = new StringBuilder(tableServiceUri.OriginalString);
            tableService.Replace("/{object-id}", String.Empty);

            foreach (var objectId in objectIds)
            {
                tableService.Append(g);
                // Each id is escaped as a query value, so characters such as '&' or '=' in an id
                // cannot split the query.
                tableService.AppendFormat("id={0}", Uri.EscapeDataString(objectId));
                g = '&';
            }

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                new Uri(tableService.ToString()),
                WebRequestMethod.GET,
                null,
                "application/xml",
                sessionCookieContainer))
            {
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (XmlReader xmlReader = XmlReader.Create(responseStream))
                    {
                        xmlReader.MoveToContent();
                        while (!xmlReader.EOF)
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "table")
                            {
                                // ReadFrom moves past the consumed element, so Read is only called
                                // in the else branch.
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a TableElement instance
                                TableElement tableElement = new TableElement(xElement);
                                result.Add(tableElement);
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// This method handles the call to retrieve table library information.
        /// </summary>
        /// <param name="tableServiceUri">table service uri.</param>
        /// <param name="objectId">Id of the table object type.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>A LibraryElement instance</returns>
        public static LibraryElement RetrieveTableLibraryInfo(Uri tableServiceUri, string objectId, CookieContainer sessionCookieContainer)
        {
            StringBuilder tableService = new StringBuilder(tableServiceUri.OriginalString);
            // The slash before the placeholder is kept, giving "base/<escaped id>/library".
            tableService.Replace("{object-id}", objectId.EscapeObjectIdForUrl() + "/library");

            // Parsing is left to the overload that takes a ready URI, so the library address can
            // also be supplied directly.
            return RetrieveTableLibraryInfo(new Uri(tableService.ToString()), sessionCookieContainer);
        }

        /// <summary>
        /// This method specifically handles the REST response from the call to Table Service GET to retrive table library info. 
        /// </summary>
        /// <param name="tableLibraryInfoUri">table library info uri.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>A LibraryElement instance</returns>
        public static LibraryElement RetrieveTableLibraryInfo(Uri tableLibraryInfoUri, CookieContainer sessionCookieContainer)
        {
            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                tableLibraryInfoUri,
                WebRequestMethod.GET,
                null,
                "application/xml",
                sessionCookieContainer))
            {
                using (Stream responseStream = httpWebResponse.GetResponseStream())
                {
                    using (XmlReader xmlReader = XmlReader.Create(responseStream))
                    {
                        xmlReader.MoveToContent();
                        while (!xmlReader.EOF)
                        {
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "library")
                            {
                                // Only the first library element is read. The method returns as
                                // soon as it is built.
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a LibraryElement instance
                                LibraryElement tableElement = new LibraryElement(xElement);
                                return tableElement;
                            }

                            // Reached only for nodes that are not a library element.
                            xmlReader.Read();
                        }
                    }
                }
            }

            // Null when the response contains no library element.
            return null;
        }
    }
}
