using System;
using System.Collections.Generic;
using System.Xml.Linq;

using GARRETRA.EC.Directory.Metadata;

namespace GARRETRA.EC.Directory.WebServices
{
    /// <summary>
    /// The mid-tier service registry: looks up the URI of a web service by name in the list of
    /// services that the registry at the WIP SOAP services URI answers with.
    /// </summary>
    public class GARRETRAServiceRegistry
    {
        private readonly Uri m_RegistryUri;
        private Dictionary<string, Uri> m_Services;

        public GARRETRAServiceRegistry(Uri registryUri, AuthenticationManager authMgr)
        {
            m_RegistryUri = registryUri;
            AuthMgr = authMgr;
        }

        /// <summary>
        /// The authentication manager the registry was made for (null for unsecured services).
        /// </summary>
        public AuthenticationManager AuthMgr { get; private set; }

        /// <summary>
        /// Returns the URI of the named service (case insensitive).
        /// </summary>
        public Uri GetURI(string name)
        {
            if (m_Services == null)
            {
                var services = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);
                foreach (XElement service in XDocument.Load(m_RegistryUri.ToString()).Root.Elements("service"))
                {
                    services[(string)service.Element("name")] = new Uri((string)service.Element("url"));
                }
                m_Services = services;
            }
            Uri uri;
            if (!m_Services.TryGetValue(name, out uri))
            {
                throw new WebServicesException(WebServicesException.eErrorCode.ServiceRegistry, "Service not found in the registry: " + name);
            }
            return uri;
        }
    }
}
