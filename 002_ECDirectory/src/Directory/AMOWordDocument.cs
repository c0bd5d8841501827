using System;
using System.IO;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Word Doc project
    /// </summary>
    public class AMOWordDocument : ProjectBase
    {
        /// <summary>
        ///     Ctor default
        /// </summary>
        internal AMOWordDocument()
            : base("Project.AMOWord")
        { }

        /// <summary>
        ///     Ctor from XML
        /// </summary>
        /// <param name="xmlStr">The XML representing the AMOWordDocument to create.</param>
        /// <param name="parent">The parent object.</param>
        internal AMOWordDocument(string xmlStr, Base parent)
            : base(xmlStr, parent, "Project.AMOWord")
        {
            m_XML = null;    // discard parent xml
        }

        /// <summary>
        ///     Converts a name to an object ID for this OMFile
        /// </summary>
        internal override string NameToID(string name)
        {
            if (m_ID != null)
                return m_ID;

            // otherwise attempt to locate it in parent folder
            OMFolder p = (OMFolder)m_Parent;
            if (p.AMOWordDocuments.Contains(name))
                return ((ProjectBase)p.AMOWordDocuments[name]).ID;
            else
                return null;
        }
    }
}
