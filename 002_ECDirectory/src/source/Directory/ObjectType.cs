/*
 * Reads an object type's id and name from one XML node, accepting them either as child elements or
 * as attributes on the node itself. The child elements are read first and the attributes second,
 * so when both forms appear the attribute values replace the element values.
 */
using System.Xml;
using GARRETRA.EC.Utilities;
using System.Globalization;

namespace GARRETRA.EC.Directory
{
    public class ObjectType
    {
        protected long m_ID;
        protected string m_Name;

        internal ObjectType(XmlNode commonTypeXmlNode)
        {
            foreach (XmlNode node in commonTypeXmlNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "id":
                        m_ID = long.Parse(node.InnerXml, CultureInfo.InvariantCulture);
                        break;
                    case "name":
                        m_Name = Util.UnescapeXML(node.InnerXml);
                        break;
                }
            }


            // Example: <objectType id="5"><id>3</id></objectType> sets m_ID to 3 in the first loop
            // and then to 5 here.
            foreach (XmlAttribute attribute in commonTypeXmlNode.Attributes)
            {
                switch (attribute.Name)
                {
                    case "id":
                        // This parse uses the current culture, unlike the child element parse
                        // above, and a non-numeric id throws FormatException.
                        m_ID = long.Parse(attribute.Value);
                        break;
                    case "name":
                        m_Name = attribute.Value;
                        break;
                }
            }
        }

        #region Public properties

        /// <summary>
        ///     The ID of the object type.
        /// </summary>
        public long ID
        {
            get { return m_ID; }
        }

        /// <summary>
        ///     The name of the object type.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "<ObjectType: id={0}, name={1}>", m_ID, m_Name);
        }

        #endregion
    }
}
