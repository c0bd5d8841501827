/*
 * Builds a read-only StMReport leaf from XML by reading the URI and URIType child elements of the
 * last top-level node; other elements are ignored, and an empty element leaves its property null.
 */
using System.Xml;

namespace GARRETRA.EC.Directory
{
	namespace Model
	{
		public class StMReport : OMBase
		{
			internal StMReport(string xmlStr, Base parent)
				:
				base(xmlStr, parent, eNodeType.Leaf, "StMReport")
			{
				// Required members
				string failedField = null;

				try
				{
					XmlNodeList nl = m_XML.LastChild.ChildNodes;
					foreach (XmlNode node in nl)
					{
						failedField = node.Name;
						switch (node.Name)
						{
							case "URI":
								if (node.FirstChild != null)
								{
									URI = node.FirstChild.Value;
								}
								break;
							case "URIType":
								if (node.FirstChild != null)
								{
									URIType = node.FirstChild.Value;
								}
								break;
							default:
								break;
						}
					}
				}
				catch
				{
					// Any exception while reading becomes a MetadataMissing SDSException naming
					// the element last visited, the class name and m_Name.
					string errMesg = string.Format(
						"Required metadata [{0}] missing from {1} [{2}]",
						failedField,
						GetType().Name,
						m_Name
					);

					throw new SDSException(eErrorCode.MetadataMissing, errMesg);
				}
				m_XML = null;
			}

			public string URI
			{
				get;
				private set;
			}
			public string URIType
			{
				get;
				private set;
			}
		}
	}
}
