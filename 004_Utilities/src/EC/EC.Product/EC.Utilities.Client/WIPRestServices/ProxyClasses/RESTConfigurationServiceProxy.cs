/*
 * Fetches configuration data as XML over HTTP GET and turns it into dictionaries. One method lists
 * the available applications keyed by name, and the other reads one application's key/value
 * settings from its "self" link. Both stream the response through an XmlReader, stepping node by
 * node until a target element appears, then lift that whole element with XNode.ReadFrom. The
 * ApplicationElement objects returned by RetrieveAvailableApplications are what
 * RetrieveApplicationSettings takes, so the list call comes first. Neither request sends a cookie
 * container.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;

using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    public static class RESTConfigurationServiceProxy
    {
        /// <summary>
        /// An empty dictionary comes back when the response holds no setting elements; a setting
        /// with no key child is dropped, and one with no value child is stored with a null value.
        /// </summary>
        public static Dictionary<string, string> RetrieveApplicationSettings(ApplicationElement application)
        {
            Dictionary<string, string> settings = new Dictionary<string, string>();

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    application.GetLinkElement("self").Uri, WebRequestMethod.GET, null, "application/xml", null))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        // XNode.ReadFrom leaves the reader on the node after the consumed element,
                        // so only the else branch calls Read; calling Read after ReadFrom as well
                        // would skip a setting that directly follows another.
                        while (!reader.EOF)
                        {
                            //Get each setting value
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "setting")
                            {
                                //Element where query data located
                                XElement settingNode = XNode.ReadFrom(reader) as XElement;

                                string key = null;
                                string value = null;

                                //Localy scoped
                                foreach (XElement valueElement in settingNode.Descendants())
                                {
                                    // Descendants walks every nested level, so a key or value
                                    // element at any depth counts, and if several appear the last
                                    // one in document order wins.
                                    switch (valueElement.Name.LocalName)
                                    {
                                        case "key":
                                            if (valueElement.FirstNode != null)
                                            {
                                                // Only the first child node is used, and ToString
                                                // gives its XML form with entities still escaped,
                                                // which is why UnescapeXML is applied.
                                                key = Util.UnescapeXML(valueElement.FirstNode.ToString());
                                            }
                                            break;
                                        case "value":
                                            if (valueElement.FirstNode != null)
                                            {
                                                value = Util.UnescapeXML(valueElement.FirstNode.ToString());
                                            }
                                            break;
                                    }
                                }
                                if (key != null)
                                {
                                    // The indexer overwrites, so when two settings share a key the
                                    // later one in the response is kept.
                                    settings[key] = value;
                                }
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
            }
            return settings;
        }

        public static Dictionary<string, ApplicationElement> RetrieveAvailableApplications(Uri configurationServiceUri)
        {
            Dictionary<string, ApplicationElement> applications = new Dictionary<string, ApplicationElement>();

            using (HttpWebResponse configResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(configurationServiceUri, WebRequestMethod.GET, null, "application/xml", null))
            {
                using (Stream configResponseStream = configResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(configResponseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            //Get each application values
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "application") // Parent node is: <applications>, child: <application>
                            {
                                XElement applicationNode = XNode.ReadFrom(reader) as XElement;
                                ApplicationElement application = new ApplicationElement(applicationNode);
                                // Dictionary.Add throws ArgumentException if two applications
                                // share a name, so the whole call fails instead of keeping either.
                                applications.Add(application.Name, application);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
            }

            return applications;
        }
    }
}
