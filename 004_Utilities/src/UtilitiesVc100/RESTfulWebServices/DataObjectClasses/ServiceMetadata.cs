/*
 * Reads a service description XML element into read-only strings for name, interface, type, url
 * and version, plus a Uri built from the url. Descendants() matches local names at any depth, so a
 * later match overwrites an earlier one. Each value is FirstNode.ToString(), kept in XML-escaped
 * form, and an empty element leaves FirstNode null so the constructor throws.
 */
using System;
using System.Globalization;
using System.Web;
using System.Xml.Linq;

using log4net;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	/// <summary>
	///   Access to the metadata of a RESTful service.
	/// </summary>
	public class ServiceMetadata
	{
		private string name;
		private string serviceInterface;
		private string serviceType;
		private string url;
		private Uri uri;
		private string version;

		internal ServiceMetadata(XElement serviceXmlElement)
		{
			foreach (var subElement in serviceXmlElement.Descendants())
			{
				var subElementName = subElement.Name.LocalName;

				switch (subElementName)
				{
					case "name" :
						name = subElement.FirstNode.ToString();
						break;
					case "serviceInterface" :
						serviceInterface = subElement.FirstNode.ToString();
						break;
					case "type" :
						serviceType = subElement.FirstNode.ToString();
						break;
					case "url" :
						url = subElement.FirstNode.ToString();
						// Building the Uri here means a relative or malformed url fails at
						// construction, not when Uri is read.
						uri = new Uri(url);
						break;
					case "version" :
						version = subElement.FirstNode.ToString();
						break;
				}
			}
		}

		public string Name { get { return name; } }

		public string ServiceInterface { get { return serviceInterface; } }

		public string ServiceType { get { return serviceType; } }

		/// <summary>
		///   Returns a string that represents the current <c>ServiceMetadata</c>.
		/// </summary>
		/// <returns>>A string that represents the current <c>ServiceMetadata</c>.</returns>
		public override string ToString()
		{
			// Only name and url are shown.
			return String.Format(CultureInfo.InvariantCulture,
				"<ServiceMetadata: name={0}, url={1}>", name, url);
		}

		public string Url { get { return url; } }

		public Uri Uri { get { return uri; } }

		public string Version { get { return version; } }
	}
}
