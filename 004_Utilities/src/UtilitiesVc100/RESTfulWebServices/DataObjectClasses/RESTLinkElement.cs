/*
 * Holds one REST link, read from the attributes of a link XML element or built from values: its
 * rel name, href Uri, relative uri string and an optional request method. Attributes outside the
 * four handled names are ignored, and missing ones leave their fields null.
 */
using System;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	/// <summary>
	///   REST services related to a specific <c>RESTData</c> object.
	/// </summary>
	public class RESTLinkElement
	{
		private bool hasAMethodDefined = false;
		private WebRequestMethod method;
		private string name;
		private string relativeUriString;
		private Uri uri;

		internal RESTLinkElement(XElement linkElement)
		{
			foreach (XAttribute attribute in linkElement.Attributes())
			{
				var attributeName = attribute.Name.LocalName;

				switch (attributeName)
				{
					case "href" :
						// new Uri(string) throws unless href is a well-formed absolute URI.
						uri = new Uri(attribute.Value);
						break;
					case "method" :
						// An empty method attribute stores GET only as a placeholder; any other
						// value must name a WebRequestMethod member, or Enum.Parse throws.
						hasAMethodDefined = !String.IsNullOrEmpty(attribute.Value);
						method = hasAMethodDefined
							? (WebRequestMethod) Enum.Parse(typeof (WebRequestMethod), attribute.Value)
							: WebRequestMethod.GET;
						break;
					case "rel" :
						name = attribute.Value;
						break;
					case "uri" :
						relativeUriString = attribute.Value;
						break;
				}
			}
		}

		internal RESTLinkElement(string name, Uri uri, string relativeUriString,
			bool hasAMethodDefined = false, WebRequestMethod method = WebRequestMethod.GET)
		{
			this.name = name;
			this.uri = uri;
			this.relativeUriString = relativeUriString;
			this.hasAMethodDefined = hasAMethodDefined;
			this.method = method;
		}

		public bool HasAMethodDefined { get { return hasAMethodDefined; } }

		public WebRequestMethod Method
		{
			get
			{
				// Throws rather than return the GET placeholder, so callers check
				// HasAMethodDefined first.
				if (!hasAMethodDefined)
					throw new InvalidOperationException();
				return method;
			}
		}

		public string Name { get { return name; } }

		public string RelativeUriString { get { return relativeUriString; } }

		public Uri Uri { get { return uri; } }
	}
}
