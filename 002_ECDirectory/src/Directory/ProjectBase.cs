using System;
using System.IO;
using System.Xml;
using System.Globalization;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Abstract base class for ProjectBase which have source code
    /// </summary>
    public abstract class ProjectBase : OMFile
    {
        /// <summary>
        ///     Ctor
        /// </summary>
        internal ProjectBase(string publicType) : base(publicType)
        {
        }

        /// <summary>
        ///     Ctor from XML
        /// </summary>
        /// <exception cref="T:GARRETRA.EC.Utilities.SDSException">
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Exception</term>
        ///             <description>Condition</description>
        ///         </listheader>
        ///         <item>
        ///             <term><see cref="T:GARRETRA.EC.Utilities.SDSException"/></term>
        ///             <description>Error parsing xml fragment for <paramref name="xmlStr"/>.</description>
        ///         </item>
        ///     </list>
        /// </exception>
        internal ProjectBase(string xmlStr, Base parent, string publicType)
            : base(xmlStr, parent, publicType)
        {
            try
            {
                // parse out props, each node is a property, each subnode a val
                XmlNodeList properties = m_XML.LastChild.ChildNodes;
                foreach (XmlNode property in properties)
                {
                    switch (property.Name)
                    {
                        // skip
                        case "Sources":
                            // must be instantiated by factory caller
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                SDSException e = new SDSException(eErrorCode.XMLParse, exc);
                e.Data["xml"] = xmlStr;
                throw e;
            }
        }

        #region [stuff]

        /// <summary>
        ///     Serialize project to XML
        /// </summary>
        public override string ToXML()
        {
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            XmlTextWriter xml = new XmlTextWriter(sw);
            xml.Formatting = System.Xml.Formatting.Indented;

            // doc start
            xml.WriteStartDocument();
            xml.WriteStartElement("Project");

            xml.WriteElementString("Name", Name);
            xml.WriteElementString("Description", Description);

            // ID and Parent ID are needed by server
            xml.WriteElementString("ID", ID);
            xml.WriteElementString("ParentID", ((OMFolder)Parent).ID);

            // serialize metadata
            base.ToXML(xml);
            
            // doc end
            xml.WriteEndElement();
            xml.WriteEndDocument();

            return sw.ToString();
        }

        #endregion
    }
}
