namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;
    using System.Globalization;

    using GARRETRA.EC.GARRETRAWebExtensions;
    using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;


    /// <summary>
    /// This class converts the raw response from the nav service to a .NET or strongly typed object
    /// </summary>
    public static class RESTNavigationServiceProxy
    {
        /// <summary>
        /// This methods specifically handles the REST response from the call to Navigation 
        /// Service GET to retrive a single Node in the current navigational context. 
        /// </summary>
        /// <param name="navigationServiceUri">navigation service uri.</param>
        /// <param name="objectTypeId">Id of the object type of the node.</param>
        /// <param name="objectId">Id of the node object.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>NodeElement</returns>
        public static NodeElement RetrieveNavigationNode(
            Uri navigationServiceUri,
            long objectTypeId,
            string objectId,
            CookieContainer sessionCookieContainer)
        {
            StringBuilder navService = new StringBuilder(navigationServiceUri.OriginalString);
            navService.Replace("{object-type-id}", objectTypeId.ToString(CultureInfo.InvariantCulture));
            navService.Replace("{object-id}", objectId.EscapeObjectIdForUrl());

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                new Uri(navService.ToString()),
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
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "node")
                            {
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a NodeElement instance
                                NodeElement nodeElement = new NodeElement(xElement);
                                return nodeElement;
                            }

                            xmlReader.Read();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// This methods handles the call to Navigation Service GET to retrive child list for given 
        /// node in the current navigation context.
        /// </summary>
        /// <param name="navigationServiceUri">navigation service uri.</param>
        /// <param name="objectTypeId">Id of the object type of the node</param>
        /// <param name="objectId">Id of the node object</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>List of NodeElement</returns>
        public static List<NodeElement> RetrieveNavigationNodeChildren(
            Uri navigationServiceUri,
            long objectTypeId,
            string objectId,
            CookieContainer sessionCookieContainer)
        {
            StringBuilder navService = new StringBuilder(navigationServiceUri.OriginalString);
            navService.Replace("{object-type-id}", objectTypeId.ToString(CultureInfo.InvariantCulture));
            navService.Replace("{object-id}", objectId.EscapeObjectIdForUrl());
            navService.Append("/children");

            return RetrieveNavigationNodeChildren(new Uri(navService.ToString()), sessionCookieContainer);
        }

        /// <summary>
        /// This methods specifically handles the REST response from the call to Navigation 
        /// Service GET to retrive child list for given node in the current navigation context. 
        /// </summary>
        /// <param name="navigationNodeChildrenUri">The navigation node children URI.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>List of NodeElement</returns>
        public static List<NodeElement> RetrieveNavigationNodeChildren(
            Uri navigationNodeChildrenUri,
            CookieContainer sessionCookieContainer)
        {
            List<NodeElement> nodeChildrenList = new List<NodeElement>();

            using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
                navigationNodeChildrenUri,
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
                            if (xmlReader.NodeType == XmlNodeType.Element && xmlReader.Name == "node")
                            {
                                XElement xElement = XNode.ReadFrom(xmlReader) as XElement;

                                // Create a NodeElement instance
                                NodeElement nodeElement = new NodeElement(xElement);
                                nodeChildrenList.Add(nodeElement);
                            }
                            else
                            {
                                xmlReader.Read();
                            }
                        }
                    }
                }
            }

            return nodeChildrenList;
        }
    }
}
