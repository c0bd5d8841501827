using System.Collections.ObjectModel;
using System.Xml;


namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Association between a parent OMSObject and some number (zero or greater) of child objects.
    /// >Associations are never shared; an Association's lifetime exactly matches the lifetime of its parent OMSObject.
    /// >A parent OMSObject may contain multiple Associations representing different types of relationships.
    /// </summary>
    public class OMSAssociation
    {
        #region Fields
        string m_Name;
        Collection<OMSObject> m_Objects = new Collection<OMSObject>();
        #endregion

        #region Public Constructors
        public OMSAssociation(string name)
        {
            m_Name = name;
        }
        #endregion

        #region Internal Constructors
        internal OMSAssociation(XmlNode node)
        {
            m_Name = node.Name;
            foreach (XmlNode child in node.ChildNodes)
            {
                OMSObject omsObj = new OMSObject(child);
                m_Objects.Add(omsObj);
            }
        }
        #endregion

        #region Internal Methods
        internal void ToXML(XmlTextWriter xml)
        {
            xml.WriteStartElement(m_Name);
            foreach (OMSObject omsObj in m_Objects)
            {
                omsObj.ToXML(xml);
            }
            xml.WriteEndElement();
        }
        #endregion

        #region Public Properties
        public string Name
        {
            get { return m_Name; }
        }
        
        public Collection<OMSObject> Objects
        {
            get { return m_Objects; }
        }
        #endregion
    }
}
