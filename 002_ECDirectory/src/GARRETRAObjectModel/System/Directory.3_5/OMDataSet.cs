using System;
using System.IO;
using System.Xml;
using System.Collections.ObjectModel;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        /// <summary>
        /// Contains information about an OMDataSet object that exists in the metadata repository.
        /// </summary>
        public class OMDataset: OMBase 
        {
            // Private Variables
            private string  m_Library;

            private string  m_TableName;

            private Collection<string> m_Servers = new Collection<string>();

            // Constructor (Internal so instances cannot be created from outside the assembly)
            internal OMDataset(string xmlStr, Base parent)
                : base(xmlStr, parent, eNodeType.Leaf, "Table")
            {
                try
                {
                    XmlNodeList xon = m_XML.LastChild.ChildNodes;
                    // Parse XNODE objects 
                    foreach (XmlNode xn in xon)
                    {
                        switch (xn.Name)
                        {
                            case "Library":
                                if (xn.FirstChild == null) continue;
                                m_Library = xn.FirstChild.Value;
                                break;

                            case "Servers":
                                foreach (XmlNode xn2 in xn.ChildNodes)
                                {
                                    m_Servers.Add(xn2.LastChild.Value);
                                }
                                break;

                            case "TableName":
                                if (xn.FirstChild == null) continue;
                                m_TableName = xn.FirstChild.Value;
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    SDSException sdse = new SDSException(eErrorCode.XMLParse, e);
                    sdse.Data["xmlStr"] = xmlStr;
                    throw sdse;
                }
                m_XML = null;
            }

            /**************** Public Properties ****************/

            /// <summary>
            /// The TableName property specifies physical name of corresponding 
            /// GARRETRA table registered in GARRETRA Metadata Server. The property is read-only.
            /// The property cannot be empty or null.
            /// </summary>
            public string TableName
            {
                get { return m_TableName; }
            }

            /// <summary>
            /// The Library property specifies Library name of corresponding GARRETRA
            /// table registered in GARRETRA Metadata Server. The property is read-only.
            /// The property cannot be empty or null.
            /// </summary>
            public string Library
            {
                get { return m_Library; }
            }

            public Collection<string> Servers
            {
                get { return m_Servers; }
            }
        }
    }
}
