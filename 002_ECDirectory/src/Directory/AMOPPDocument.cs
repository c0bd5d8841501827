using System;
using System.IO;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     PP AMO Doc project
    /// </summary>
    public class AMOPPDocument : ProjectBase
    {
        /// <summary>
        ///     Ctor default
        /// </summary>
        internal AMOPPDocument()
            : base("Project.AMOPowerPoint")
        { }

        /// <summary>
        ///     Ctor from XML
        /// </summary>
        /// <param name="xmlStr">The XML representing the AMOPPDocument to create.</param>
        /// <param name="parent">The parent object.</param>
        internal AMOPPDocument(string xmlStr, Base parent)
            : base(xmlStr, parent, "Project.AMOPowerPoint")
        {
            m_XML = null;    // discard parent xml
        }

        #region [overrides]

        /// <summary>
        ///     Converts a name to an object ID for this OMFile
        /// </summary>
        internal override string NameToID(string name)
        {
            if (m_ID != null)
                return m_ID;

            // otherwise attempt to locate it in parent folder
            OMFolder p = (OMFolder)m_Parent;
            if (p.AMOPPDocuments.Contains(name))
                return ((ProjectBase)p.AMOPPDocuments[name]).ID;
            else
                return null;
        }

        #endregion
    }
}
