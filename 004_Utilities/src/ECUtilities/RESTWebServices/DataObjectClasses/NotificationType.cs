/*
 * Reads a notification type's numeric id and name from an XML element by matching descendant names
 * and exposes them read-only. ToString formats both with the invariant culture.
 */
#region Using directives

using System.Text;
using System.Xml.Linq;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class NotificationType
	{
		#region Private Data Members

		private short notificationTypeId;
		private string name;

		#endregion Private Data Members

		#region Constructor

		internal NotificationType(XElement notificationTypeXmlElement)
		{
			foreach (XElement xmlElement in notificationTypeXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "id":
						// short.Parse accepts only -32768 to 32767: "7" gives 7, while a larger
						// number throws OverflowException.
						notificationTypeId = short.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "name":
						// An empty name element is not skipped here, so the element must hold
						// text.
						name = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
				}
			}

		}

		#endregion Constructor

		#region Getters / Setters

		public short ID
		{
			get { return notificationTypeId; }
		}
		public string Name
		{
			get { return name; }
		}

		#endregion Getters / Setters

		#region Overridden Methods

		public override string ToString()
		{
			StringBuilder description = new StringBuilder("<NotificationType: ");
			description.AppendFormat(CultureInfo.InvariantCulture,
									 "id={0}, name={1}>",
									 notificationTypeId, name);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
