/*
 * Wraps a leaf metadata object whose XML children are scanned once in the constructor. Only a
 * DataType element is read; its text is parsed into eDataType and exposed read-only. Any failure
 * while reading is rethrown as a MetadataMissing error naming the element being read, and the XML
 * is dropped afterwards.
 */
using System;
using System.IO;
using System.Xml;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    #region Class InformationMap

    public class InformationMap : OMBase
    {
        #region Constructors

        internal InformationMap(String xmlStr, Base parent) : base(xmlStr, parent, eNodeType.Leaf, "InformationMap.Relational")
        {
            string type = null;
            try
            {
                XmlNodeList xnl = m_XML.LastChild.ChildNodes;

                foreach (XmlNode n in xnl)
                {
                    // Recorded before parsing so the catch can name the element that failed.
                    type = n.Name;
                    switch (n.Name)
                    {
                        // Enum.Parse is case-sensitive here, so text such as "relational" throws
                        // and ends in the MetadataMissing error below.
                        case "DataType":    m_DataType = (eDataType)Enum.Parse(typeof(eDataType), n.FirstChild.Value); break;
                        default: break;
                    }
                }
            }
            catch
            {
                // If the failure happens before the loop starts, type is still null and the
                // brackets print empty.
                String err = String.Format(System.Globalization.CultureInfo.InvariantCulture, "Required metadata [{0}] missing from {1} [{2}]", type, GetType().Name, m_Name);
                throw new SDSException(eErrorCode.MetadataMissing, err);
            }
            m_XML = null;
        }

        #endregion

        #region Enums & Public Properties
        public enum eDataType 
        {
            Unknown, Relational, Multidimensional
        };

        /// <summary>
        /// Stays Unknown, the first enum value, when no DataType element is present.
        /// </summary>
        private eDataType m_DataType;
        public eDataType DataType { get { return m_DataType; } }
        #endregion
    }

    #endregion
}
