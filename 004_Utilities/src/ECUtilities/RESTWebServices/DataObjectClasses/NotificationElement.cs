/*
 * Reads a notification from an XML element into read-only fields by matching descendant element
 * names in one pass; unmatched names are ignored and fields never seen keep their defaults of
 * null, zero or false. ToString gives a short diagnostic summary.
 */
#region Using directives

using System.Text;
using System.Xml.Linq;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class NotificationElement
	{
		#region Private Data Members

		private string createdOn;
		private string description;
		private string eventName;
		private long id;
		private string name;
		private short notificationType;
		private bool readFlag;
		private string recipient;
		private long sourceAlertId;
		private string targetUrl;

		#endregion Private Data Members

		#region Constructor

		internal NotificationElement(XElement notificationElementXmlElement)
		{
			// Descendants includes nested elements at any depth, so a deeper element with a
			// matching name also sets its field, the last match winning.
			foreach (XElement xmlElement in notificationElementXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "createdOn":
						// Text fields fall back to string.Empty when the element has no content;
						// the numeric and boolean fields below have no such fallback and need
						// text.
						createdOn = xmlElement.FirstNode == null ? string.Empty : Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "description":
						description = xmlElement.FirstNode == null ? string.Empty : Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "eventName":
						eventName = xmlElement.FirstNode == null ? string.Empty : Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "id":
						id = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "name":
						name = xmlElement.FirstNode == null ? string.Empty : Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "readFlag":
						// bool.Parse accepts "true" or "false" in any letter case, ignoring
						// surrounding whitespace.
						readFlag = bool.Parse(xmlElement.FirstNode.ToString());
						break;
					case "recipient":
						recipient = xmlElement.FirstNode == null ? string.Empty : Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "sourceAlertId":
						sourceAlertId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "targetUrl":
						targetUrl = xmlElement.FirstNode == null ? string.Empty : Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "type":
						// The "type" element fills notificationType; values outside the short
						// range, -32768 to 32767, throw OverflowException.
						notificationType = short.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
				}
			}
		}

		#endregion Constructor

		#region Getters / Setters

		public string CreatedOn
		{
			get { return createdOn; }
		}

		public string Description
		{
			get { return description; }
		}

		public string EventName
		{
			get { return eventName; }
		}

		public long Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
		}

		public short NotificationType
		{
			get { return notificationType; }
		}

		public bool ReadFlag
		{
			get { return readFlag; }
		}

		public string Recipient
		{
			get { return recipient; }
		}

		public long SourceAlertId
		{
			get { return sourceAlertId; }
		}

		public string TargetUrl
		{
			get { return targetUrl; }
		}

		#endregion Getters / Setters

		#region Overridden Methods

		public override string ToString()
		{
			// The local builder is named description, so the field of the same name is reached
			// through this.description.
			StringBuilder description = new StringBuilder("<NotificationElement: ");
			description.AppendFormat("id={0}, type={1}, recipient={2}, ",
			                         id, notificationType, recipient);
			description.AppendFormat("name={0}, description={1}>",
			                         name, this.description);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
