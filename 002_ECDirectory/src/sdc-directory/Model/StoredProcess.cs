using System;
using System.Xml;
using System.Globalization;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        /// <summary>
        /// A leaf node. Each element is optional: a missing or empty element leaves Server null and
        /// both flags false.
        /// </summary>
        public class StoredProcess : OMBase
        {
            private string m_Server;
            private bool m_Package;
            private bool m_Streaming;

            internal StoredProcess(string xmlStr, Base parent)
                :
                base(xmlStr, parent, eNodeType.Leaf, "StoredProcess")
            {
                // Required members
                string failedField=null;

                try
                {
                    // Only the children of the document's last child are read. If there is no last
                    // child, failedField is still null, and the error message shows an empty field
                    // name.
                    XmlNodeList nl = m_XML.LastChild.ChildNodes;
                    foreach (XmlNode node in nl)
                    {
                        failedField = node.Name;
                        switch (node.Name)
                        {
                            case "Server":
                                if (node.FirstChild != null)
                                {
                                    m_Server = node.FirstChild.Value;
                                }
                                break;
                            case "Package":
                                if (node.FirstChild != null)
                                {
                                    // Convert.ToBoolean accepts "true" or "false" in any case,
                                    // with surrounding whitespace. Any other text throws
                                    // FormatException, which is reported below as MetadataMissing
                                    // for this element.
                                    m_Package = Convert.ToBoolean(node.FirstChild.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            case "Streaming":
                                if (node.FirstChild != null)
                                {
                                    m_Streaming = Convert.ToBoolean(node.FirstChild.Value, CultureInfo.InvariantCulture);
                                }
                                break;
                            default:
                                break;
                        }
                    }          
                }
                catch
                {
                    string errMesg = string.Format(CultureInfo.InvariantCulture,
                        "Required metadata [{0}] missing from {1} [{2}]",
                        failedField,
                        GetType().Name,
                        m_Name
                        );

                    throw new SDSException(eErrorCode.MetadataMissing, errMesg);
                }
                // The parsed XML is dropped, so nothing can re-read it after construction.
                m_XML = null;
            }

            public string Server
            {
                get { return (m_Server); }
            }
            public bool PackageOutput
            {
                get { return (m_Package); }
            }
            public bool StreamingOutput
            {
                get { return (m_Streaming); }
            }
        }
    }
}
