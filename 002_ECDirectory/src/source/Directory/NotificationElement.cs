using System.Globalization;
using System.Xml;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory
{
    /// <summary>
    /// Read-only view of one notification XML element. All fields are set once in the constructor.
    /// </summary>
    public class NotificationElement
    {
        private readonly string createdOn;
        private readonly string description;
        private readonly string eventName;
        private readonly long id;
        private readonly string name;
        private readonly short notificationType;
        private readonly bool readFlag;
        private readonly string recipient;
        private readonly long sourceAlertId;
        private readonly string targetUrl;

        internal NotificationElement(XmlNode notificationElementXmlNode)
        {
            // Only direct child elements are read, and unknown names are ignored. A missing
            // element leaves its string null or its number 0 or false. For a repeated element, the
            // last one wins.
            foreach (XmlNode node in notificationElementXmlNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "createdOn":
                        // Text fields are unescaped from InnerXml, while numeric and boolean
                        // fields are parsed from the raw text.
                        createdOn = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "description":
                        description = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "eventName":
                        eventName = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "id":
                        // Empty or non-numeric text throws FormatException, and values out of
                        // range for long throw OverflowException. Either way, no object is built.
                        id = long.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                    case "name":
                        name = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "readFlag":
                        // bool.Parse accepts only "true" or "false", in any case and with
                        // surrounding whitespace. Anything else throws.
                        readFlag = bool.Parse(node.InnerXml);
                        break;
                    case "recipient":
                        recipient = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "sourceAlertId":
                        sourceAlertId = long.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                    case "targetUrl":
                        targetUrl = Util.UnescapeXML(node.InnerXml);
                        break;
                    case "type":
                        // The XML element is named "type", but it fills NotificationType.
                        notificationType = short.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                }
            }
        }

        #region Public properties

        /// <summary>
        ///     The date and time of when the notification was created.
        /// </summary>
        public string CreatedOn
        {
            get { return createdOn; }
        }

        /// <summary>
        ///     A description of the notification
        /// </summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>
        ///     The name of the event that triggered the notification
        /// </summary>
        public string EventName
        {
            get { return eventName; }
        }

        /// <summary>
        ///     The ID of the notification
        /// </summary>
        public long Id
        {
            get { return id; }
        }

        /// <summary>
        ///     The name of the notification
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        ///     The type id of the notification
        /// </summary>
        public short NotificationType
        {
            get { return notificationType; }
        }

        /// <summary>
        ///     True if the notification has been read; otherwise false
        /// </summary>
        public bool ReadFlag
        {
            get { return readFlag; }
        }

        /// <summary>
        ///     The recipient user ID of the notification.
        /// </summary>
        public string Recipient
        {
            get { return recipient; }
        }

        /// <summary>
        ///     The alert ID that triggered the notification.
        /// </summary>
        public long SourceAlertId
        {
            get { return sourceAlertId; }
        }

        /// <summary>
        ///     The target URL from which the recipients can get more information
        ///     about the notification.
        /// </summary>
        public string TargetUrl
        {
            get { return targetUrl; }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            // Only id, type, recipient, name and description are included, for example
            // "<NotificationElement: id=5, type=2, recipient=u, name=n, description=d>". Null
            // fields print as empty.
            var sb = new System.Text.StringBuilder("<NotificationElement: ");
            sb.AppendFormat("id={0}, type={1}, recipient={2}, ", id, notificationType, recipient);
            sb.AppendFormat("name={0}, description={1}>", name, description);

            return sb.ToString();
        }

        #endregion
    }
}
