using System;
using System.Globalization;
using System.Net;
using System.Xml;
using System.Xml.XPath;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Contains static methods that apply to both collections and file WebDAV resources.
    /// </summary>
    public static class DavResource
    {
        /// <summary>
        /// Gets the date and time the specified resource is last modified, in Coordinated Universal Time (UTC) format. 
        /// </summary>
        /// <param name="href">The resource to check.</param>
        /// <param name="context">The WebDAV context that supplies properties for constructing a web request.</param>
        /// <returns>The date and time, in Coordinated Universal Time (UTC) format, that href resource was last modified.</returns>
        public static DateTime GetLastModifiedTimeUtc(string href, DavContext context)
        {
            // AdjustToUniversal converts a zoned value to UTC. If the property is absent,
            // GetNamedProperty returns null and Parse throws ArgumentNullException. An empty value
            // throws FormatException.
            return DateTime.Parse(GetNamedProperty(href, context, "getlastmodified"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Gets the creation date and time of the specified file or directory, in Coordinated Universal Time (UTC) format. 
        /// </summary>
        /// <param name="href">The resource to check.</param>
        /// <param name="context">The WebDAV context that supplies properties for constructing a web request.</param>
        /// <returns>The creation date and time, in Coordinated Universal Time (UTC) format, for href.</returns>
        public static DateTime GetCreationDateUtc(string href, DavContext context)
        {
            return DateTime.Parse(GetNamedProperty(href, context, "creationdate"), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
        }

        /// <summary>
        /// Selects response elements that hold at least one propstat whose status text is exactly
        /// "HTTP/1.1 200 OK". It then takes every propstat/prop under those responses, not only the
        /// one with the 200 status.
        /// </summary>
        private static XPathExpression GetPropertyXPath =
            XPathExpression.Compile(
                "/D:multistatus/D:response[D:propstat/D:status=\"HTTP/1.1 200 OK\"]/D:propstat/D:prop");
    
        /// <summary>
        /// Builds a PROPFIND body that names each requested property as an empty element in the
        /// DAV: namespace.
        /// </summary>
        private class PropertyRequestWriter 
        {
            protected string[] propertiesToRequest;

            public PropertyRequestWriter(params string[] propertiesToRequest) {
                this.propertiesToRequest = propertiesToRequest;
            }

            public RequestBodyXmlWriter WriterDelegate {
                get { return this.GetPropertiesRequestBodyWriter; }
            }

            private void GetPropertiesRequestBodyWriter(XmlTextWriter xwriter) 
            {
                xwriter.WriteStartDocument();

                // rfc2518, section 8.1: all resource properties are included in the DAV namespace
                xwriter.WriteStartElement("D", "propfind", "DAV:");
                xwriter.WriteStartElement("prop", "DAV:");
                foreach (string s in propertiesToRequest) {
                    xwriter.WriteElementString(s, "DAV:", "");
                }
                // Only prop is closed here. WriteEndDocument closes the still-open propfind
                // element.
                xwriter.WriteEndElement();
                xwriter.WriteEndDocument();
                xwriter.Flush();
            }
        }

        internal static string GetNamedProperty(string href, DavContext context, string propertyName)
        {
            if (propertyName == null) {
                throw new ArgumentNullException("propertyName");
            }

            string propertyValue;

            DavRequest request = context.CreateRequest(href, "PROPFIND");
            // Depth 0 limits PROPFIND to the resource itself and excludes its members.
            request.Request.Headers.Add("depth", "0");
            var wdelegate = new PropertyRequestWriter(propertyName);
            IXPathNavigable response = request.Execute(new XmlRequestBodyWriter(wdelegate.WriterDelegate));

            XPathNavigator xnav = response.CreateNavigator();
            var nsManager = new XmlNamespaceManager(xnav.NameTable);
            nsManager.AddNamespace("D", "DAV:");
            GetPropertyXPath.SetContext(nsManager);

            XPathNodeIterator nodes = xnav.Select(GetPropertyXPath);

            // Returns null when no response carries a 200 OK propstat.
            if (!nodes.MoveNext())
            {
                return null;
            }

            if (nodes.Current is IHasXmlNode) {
                // The property name is inserted into the XPath unescaped, so it must be a plain
                // XML name. For example, "getlastmodified" gives string(D:getlastmodified/text()).
                // This yields the first text node, or an empty string when the element is empty or
                // missing.
                XPathExpression myOutputValueXPath = nodes.Current.Compile(
                    string.Format(CultureInfo.InvariantCulture, "string(D:{0}/text())", propertyName));
                myOutputValueXPath.SetContext(nsManager);
                propertyValue = (string) nodes.Current.Evaluate(myOutputValueXPath);
            } else {
                throw new WebException();
            }
            return propertyValue;
        }

        /// <summary>
        /// Any successful PROPFIND counts as existing. A 404 gives false. Other HTTP errors and
        /// failures with no response are rethrown.
        /// </summary>
        internal static bool InternalExists(string href, DavContext context)
        {
            try {
                DavRequest request = context.CreateRequest(href, "PROPFIND");
                request.Request.Headers.Add("Depth", "0");

                request.ExecuteIgnoreResponse(new XmlRequestBodyWriter(InternalExistsRequestBodyWriter));
                return true;
            } catch (WebException ex) {
                var response = (HttpWebResponse) ex.Response;

                if (response == null) {
                    throw;
                }

                if (response.StatusCode == HttpStatusCode.NotFound) {
                    // The error response is closed so its connection is released before returning.
                    response.Close();
                    return false;
                }

                throw;
            }
        }

        internal static void InternalExistsRequestBodyWriter(XmlTextWriter xwriter)
        {
            xwriter.WriteStartDocument();
            xwriter.WriteStartElement("D", "propfind", "DAV:");
            xwriter.WriteStartElement("prop", "DAV:");
            xwriter.WriteElementString("resourcetype", "DAV:", "");
            xwriter.WriteEndElement();
            xwriter.WriteEndDocument();
            xwriter.Flush();
        }
    
        internal static void InternalMove(string sourceHref, string destHref, bool overwrite, DavContext context)
        {
            if (sourceHref == null) {
                throw new ArgumentNullException("sourceHref");
            }
            if (destHref == null) {
                throw new ArgumentNullException("destHref");
            }
            if (context == null) {
                throw new ArgumentNullException("context");
            }

            DavRequest request = context.CreateRequest(sourceHref, "MOVE");
            // Overwrite T lets the move replace an existing destination. F makes the server refuse
            // instead.
            request.Request.Headers.Add("Overwrite", overwrite ? "T" : "F");
            request.Request.Headers.Add("Destination", destHref);
            // Depth infinity moves a collection together with all of its members.
            request.Request.Headers.Add("Depth", "infinity");

            request.ExecuteIgnoreResponse();
        }
    }
}
