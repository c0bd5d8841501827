/*
 * A ProjectBase of kind "Project.EG" that releases its XML after construction. Its ID is resolved
 * from the stored value or by name lookup in the parent folder's EGProjects collection.
 */
using System;
using System.IO;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    #region Class EGProject

    public class EGProject : ProjectBase
    {
        #region Constructors

        internal EGProject() : base("Project.EG") 
        {
        }

        internal EGProject(String xmlStr, Base parent) : base(xmlStr, parent, "Project.EG") 
        {
            m_XML = null;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Returns the stored ID if one is set, otherwise the ID of the sibling with that name, or
        /// null if there is none.
        /// </summary>
        internal override string NameToID(string name)
        {
            if (m_ID != null)
                return m_ID;
            OMFolder parent = m_Parent as OMFolder;
            if (parent.EGProjects.Contains(name))
                return ((ProjectBase)parent.EGProjects[name]).ID;
            return null;
        }

        #endregion
    }

    #endregion
}
