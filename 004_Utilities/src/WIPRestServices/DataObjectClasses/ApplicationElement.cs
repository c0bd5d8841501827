/*
 * Builds an application description from an XML element, keeping its name and its links keyed by
 * link name. The constructor scans every descendant element at any depth, so a name or link nested
 * deeper is picked up too, and a later name overwrites an earlier one. GetSettings hands the whole
 * element to the configuration service proxy, which returns the settings as a string dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
    public class ApplicationElement
    {
        private Dictionary<String, RESTLinkElement> linkElements;
        private string name;
        
        internal ApplicationElement(XElement applicationElementXmlElement)
        {
            linkElements = new Dictionary<String, RESTLinkElement>();
            // Elements other than link and name are ignored.
            foreach (var childElement in applicationElementXmlElement.Descendants())
            {
                switch (childElement.Name.LocalName)
                {
                    case "link":
                        var link = new RESTLinkElement(childElement);
                        // Dictionary.Add throws ArgumentException when two links share a name.
                        linkElements.Add(link.Name, link);
                        break;
                    case "name":
                        // An empty name element has no first node and throws
                        // NullReferenceException here.
                        name = childElement.FirstNode.ToString();
                        break;
                }
            }
        }

        /// <summary>
        /// An unknown name gives null; a null name throws ArgumentNullException from ContainsKey.
        /// </summary>
        public RESTLinkElement GetLinkElement(string name)
        {
            if (!linkElements.ContainsKey(name))
            {
                return null;
            }
            return linkElements[name];
        }

        /// <summary>
        /// Return a <see cref="Dictionary&lt;TKey, TValue&gt;"/>
        /// </summary>
        /// <returns>
        /// A <see cref="Dictionary&lt;TKey, TValue&gt;"/>
        /// </returns>

        public Dictionary<String, String> GetSettings()
        {
            // Nothing is cached here, so each call goes through the proxy again.
            return RESTConfigurationServiceProxy.RetrieveApplicationSettings(this);
        }

        public string Name
        {
            get { return name; }
        }

        public override string ToString()
        {
            // The invariant culture keeps the output the same on every locale.
            return string.Format(CultureInfo.InvariantCulture, "<ApplicationElement: name={0}>", name);
        }
    }
}
