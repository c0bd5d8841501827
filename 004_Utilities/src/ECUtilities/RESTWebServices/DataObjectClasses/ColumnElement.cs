/*
 * Builds a read-only snapshot of one column record from an XML element. The constructor walks
 * every descendant element once, matches each by local name and copies its text into a field. The
 * properties then only return those fields, and ToString joins them into one line. Dates and the
 * object type number are parsed with the invariant culture, while text values pass through
 * Util.UnescapeXML.
 */
#region Using directives

using System;
using System.Text;
using System.Xml.Linq;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class ColumnElement
	{
		private DateTime creationDate;
		private string description;
		private string nodeId;
		private DateTime modifiedDate;
		private string name;
		private long objectTypeId;
		private string objectTypeName;

		#region Constructor

		/// <summary>
		/// Descendants() reaches nested elements as well as direct children, so a deeper element
		/// with a matching name, such as an id inside a child, overwrites the value read earlier;
		/// the last match in document order wins. Elements with names not listed here are skipped.
		/// </summary>
		internal ColumnElement(XElement columnElementXmlElement)
		{
			foreach (XElement xmlElement in columnElementXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "creationDate":
						// FirstNode.ToString() on a text node returns the text as XML would write
						// it, so characters such as & stay as &amp;. That is why string values go
						// through Util.UnescapeXML, while dates and numbers are parsed directly.
						creationDate = DateTime.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "description":
						// Only description and name accept an empty element: continue moves on to
						// the next descendant and leaves the field null. Every other case needs
						// the element to hold text.
						if (xmlElement.FirstNode == null)
							continue;
						description = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "id":
						nodeId = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "modifiedDate":
						modifiedDate = DateTime.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "name":
						if (xmlElement.FirstNode == null)
							continue;
						name = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "objectType":
						objectTypeId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "objectTypeName":
						objectTypeName = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
				}
			}
		}

		#endregion Constructor

		#region Public Properties

		public DateTime CreationDate
		{
			get { return creationDate; }
		}

		public string Description
		{
			get { return description; }
		}

		public DateTime ModifiedDate
		{
			get { return modifiedDate; }
		}

		public string Name
		{
			get { return name; }
		}

		public string NodeId
		{
			get { return nodeId; }
		}

		public long ObjectTypeId
		{
			get { return objectTypeId; }
		}

		public string ObjectTypeName
		{
			get { return objectTypeName; }
		}

		#endregion Public Properties

		#region Overridden Methods

		public override string ToString()
		{
			// The local builder is named description and hides the field, so the field is reached
			// below as this.description.
			StringBuilder description = new StringBuilder("<ColumnElement: ");
			description.AppendFormat("id={0}, name={1}, objectTypeId={2}, ",
			                         nodeId, name, objectTypeId);
			description.AppendFormat("objectTypeName={0}, creationDate={1}, ",
			                         objectTypeName, creationDate);
			description.AppendFormat("modifiedDate={0}, description={1}>",
			                         modifiedDate, this.description);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
