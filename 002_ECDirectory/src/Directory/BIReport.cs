using System;
using System.IO;
using System.Xml;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     GARRETRA Level Formatted Report.
    /// </summary>
    public class BIReport : OMBase
    {
        /// <summary>
        ///     Special device ID to indicate report is EGAMO Report Document.
        /// </summary>
        public const string EGAMO_DEVICE_ID = "EGAMO";

        /// <summary>
        ///     The default extension if we don't get one back from metadata
        /// </summary>
        private const string    defaultExtension = ".spk2";

        /// <summary>
        ///     Ctor from XML
        /// </summary>
        /// <param name="xmlStr">The XML representing the BIReport to create.</param>
        /// <param name="parent">The parent object.</param>
        /// <exception cref="T:SDSException">
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Exception</term>
        ///             <description>Condition</description>
        ///         </listheader>
        ///         <item>
        ///             <term><see cref="T:SDSException"/></term>
        ///             <description>Required metadata was missing.</description>
        ///         </item>
        ///     </list>
        /// </exception>
        internal BIReport(string xmlStr, Base parent)
            : base(xmlStr, parent, eNodeType.Leaf, "BIReport")
        {
            // locals
            string node = null;

            try
            {
                // parse out props, each node is a property, each subnode a val
                XmlNodeList properties = m_XML.LastChild.ChildNodes;
                foreach (XmlNode property in properties)
                {
                    node = property.Name;
                    switch (property.Name)
                    {
                        // URI (relative server path to the spk2 file)
                        case "URI":
                            if (property.FirstChild == null)
                                continue;
                            
                            URI = property.FirstChild.Value;
                            break;

                        // URI type (ie spk2, spk, sasbi report, etc.)
                        case "URIType":
                            if (property.FirstChild == null)
                                continue;

                            URIType = property.FirstChild.Value;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch   // required metadata didn't exist
            {
                string strError = String.Format("Required metadata [{0}] missing from {1} [{2}]", 
                    node, GetType().Name, m_Name);
                throw new SDSException(eErrorCode.MetadataMissing, strError);
            }

            m_XML = null;    // discard parent xml
        }
        
        /// <summary>
        ///    The URI
        /// </summary>
        public string URI
        {
            get;
            private set;
        }

        /// <summary>
        ///     The URI type
        /// </summary>
        public string URIType
        {
            get;
            private set;
        }
    }
}
