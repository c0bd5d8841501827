/*
 * Fetches the service registry over HTTP GET, limited by a types=REST query, and turns the XML
 * reply into ServiceMetadata objects keyed by their Name. The request goes through
 * RESTCommonServicesAPIs.MakeHttpWebRequest, and a forward-only XmlReader reads each service
 * element on its own instead of loading the whole document.
 */
namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Xml;
    using System.Xml.Linq;

    using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;
    using System.Globalization;

    /// <summary>
    /// Proxy class for the Services Registry
    /// </summary>
    public static class RESTServiceRegistryProxy
    {
        public static Dictionary<string, ServiceMetadata> RetrieveServicesRegistry(Uri serviceRegistryUri, CookieContainer sessionCookieContainer = null)
        {
            Dictionary<string, ServiceMetadata> serviceRegistryList = new Dictionary<string, ServiceMetadata>();
            // The query is appended to the original string as is, so a base URI ending in
            // /registry is requested as /registry?types=REST.
            Uri modifiedServiceRegistryUri = new Uri(String.Format(CultureInfo.InvariantCulture, "{0}?types=REST", serviceRegistryUri.OriginalString));

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                modifiedServiceRegistryUri,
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
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "service")
                            {
                                // ReadFrom consumes the whole element and leaves the reader on the
                                // next node, which is why this branch does not call Read.
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a ServiceMetadata instance and update the list
                                ServiceMetadata serviceMetadata = new ServiceMetadata(xElement);
                                // Dictionary.Add throws if two services share a Name.
                                serviceRegistryList.Add(serviceMetadata.Name, serviceMetadata);
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                }
            }

            // If there are no service elements, the dictionary comes back empty rather than null.
            return serviceRegistryList;
        }
    }
}
