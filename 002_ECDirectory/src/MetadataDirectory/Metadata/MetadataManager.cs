using System.Collections.Generic;

using GARRETRA.EC.Directory.Metadata.Utilities;
using GARRETRA.EC.Utilities.Misc;

namespace GARRETRA.EC.Directory.Metadata
{
    class MetadataManager
    {
        const string c_ComponentName = "Metadata Manager";

        Provider m_Provider = null;

        internal MetadataManager(Provider provider)
        {
            m_Provider = provider;
        }

        #region Internal Methods
        /* GetObjects is the provider level concept of searching for set of objects.
           This include right now in the first cut an enumerated list of parameters that are used to construct the Search condition */
        internal List<string> GetObjects(string className, string[] parms)
        {
            return m_Provider.GetObjects(className, parms);
        }
        /* GetObject(className,Parms)
           Classname could be ConnectedObject  or any logical object.
           Parms can be a sub query for the given class
        */
        internal string GetObject(string classname, string[] parms)
        {
            return m_Provider.GetObject(classname, parms);
        }
        internal void PutObject(string className, string xml)
        {
            m_Provider.PutObject(className, xml);
        }
        internal void DeleteObject(string className, string[] parms)
        {
            m_Provider.DeleteObject(className, parms);
        }
        internal void ClearMetadata()
        {
            m_Provider.Clear();
        }
        internal OMSProvider OMSProvider
        {
            get { return m_Provider as OMSProvider; }
            set { m_Provider = value; }
        }
        #endregion
    }
}
