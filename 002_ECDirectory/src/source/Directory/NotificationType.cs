/*
 * Reads a notification type's numeric id and name from the child elements of one XML node and
 * exposes them read-only, with a culture-independent ToString for diagnostics.
 */
using System.Globalization;
using System.Xml;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory
{
    public class NotificationType
    {
        /// <summary>
        /// Protected, so a derived class can read or assign these values directly.
        /// </summary>
        protected short m_ID;
        protected string m_Name;

        internal NotificationType(XmlNode notificationTypeXmlNode)
        {
            foreach (XmlNode node in notificationTypeXmlNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "id":
                        // short.Parse accepts only -32768 to 32767, so a larger id throws
                        // OverflowException, and a missing id element leaves 0.
                        m_ID = short.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                    case "name":
                        m_Name = Util.UnescapeXML(node.InnerXml);
                        break;
                }
            }
        }

        #region Public properties

        /// <summary>
        ///     The ID of the notification type
        /// </summary>
        public short ID
        {
            get { return m_ID; }
        }

        /// <summary>
        ///     The name of the notification type
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "<NotificationType: id={0}, name={1}>", m_ID, m_Name);
        }

        #endregion
    }
}
