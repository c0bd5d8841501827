using System;
using System.IO;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     XL AMO Doc project
    /// </summary>
    public class AMOExcelDocument : ProjectBase
    {
        /// <summary>
        ///     Ctor default
        /// </summary>
        internal AMOExcelDocument()
            : base("Project.AMOExcel")
        { }

        /// <summary>
        ///     Ctor from XML
        /// </summary>
        /// <param name="xmlStr">The XML representing the AMOExcelDocument to create.</param>
        /// <param name="parent">The parent object.</param>
        internal AMOExcelDocument(string xmlStr, Base parent)
            : base(xmlStr, parent, "Project.AMOExcel")
        {
            m_XML = null;    // discard parent xml
        }

        /// <summary>
        ///     Converts a name to an object ID for this OMFile
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <returns>ID of file; if file already exists otherwise it is null.</returns>
        internal override string NameToID(string name)
        {
            if (m_ID != null)
                return m_ID;

            OMFolder p = (OMFolder)m_Parent;
            if (p.AMOExcelDocuments.Contains(name))
                return ((ProjectBase)p.AMOExcelDocuments[name]).ID;
            else
                return null;
        }
    }
}
