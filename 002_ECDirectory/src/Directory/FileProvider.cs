using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace GARRETRA.EC.Directory
{
    /// <summary>
    /// FileProvider is a temporary local file based store allowing storing and retrieving of objects.
    /// These objects are stored in XML format with a root node based on the object type being stored.
    /// </summary>
    public class FileProvider
    {
        #region Constructors and Finalizer
        internal FileProvider()
        {
        }

        //-- Initialize FileProvider from XmlDocument
        internal FileProvider(XmlDocument doc)
        {
            XmlNodeList list = doc.GetElementsByTagName("Objects");

            s_Logger.InfoFormat(CultureInfo.InvariantCulture, "File Provider contains {0} object(s)", list.Count);

            if (list.Count > 0)
            {
                foreach (XmlNode typeNode in list[0].ChildNodes)
                {
                    String type = typeNode.Name;
                    SortedList<String, String> objects;
                    if (m_Objects.ContainsKey(type))
                        objects = m_Objects[type];
                    else
                    { 
                        objects = new SortedList<String, String>();
                        m_Objects.Add(type, objects);
                    }

                    //-- Determine if ID node exists also, if so then us its value as key.
                    //-- Otherwise, create a ID string to be used for storing in SortedList. Before looking
                    //-- for ID node, make sure ChildNodes have been discovered.
                    XmlNode node = typeNode.SelectSingleNode("ID");

                    String id, objXml;

                    if (node != null && node.HasChildNodes)
                    {
                         id = node.FirstChild.Value;
                          objXml = typeNode.OuterXml;
                    }
                    else
                    {
                        Guid guid = Guid.NewGuid();
                        id = guid.ToString("N");
                        objXml = String.Format(CultureInfo.InvariantCulture, @"<{0}><ID>{1}</ID>{2}</{0}>", type, id, typeNode.InnerXml);
                    }
                    objects.Add(id, objXml);
                }
            }
        }
        #endregion

        //=====================================================================

        #region Internal Methods
        /// <summary>
        /// Get a list of object based on the type name and parent reference.
        /// </summary>
        /// <param name="className">Object type</param>
        /// <param name="parms">Parameters: 1st is a reference to the parent</param>
        /// <returns>List of objects.</returns>
        internal List<String> GetObjects(String className, String[] parms)
        {
            List<String> list = new List<string>();

            if (m_Objects.ContainsKey(className))
            {
                SortedList<String, String> objects = m_Objects[className];
                String rootID = parms[0];
                String id = parms[1];

                foreach (String objXML in objects.Values)
                {
                    if (rootID != "Root")
                    {
                        //-- If the requested object is a dataset for example. The xml contains the parent id value
                        //-- between Parent tags, so check for the specified parent reference.
                        if (objXML.IndexOf(String.Format(CultureInfo.InvariantCulture, "<Parent>{0}</Parent>", id), StringComparison.Ordinal) == -1)
                            continue;   //-- object does not match specified reference
                    }

                    //-- add objXML to the list. 
                    list.Add(objXML);
                }
            }
            return list;
        }

        /// <summary>
        /// Get object by name and specific type.
        /// </summary>
        /// <param name="className">Object type</param>
        /// <param name="parms">Parameters: 1st is a reference to object name to be searched for</param>
        /// <returns>Object as XML</returns>
        internal String GetObject(String className, String[] parms)
        {
            String name = parms[0];

            if (m_Objects.ContainsKey(className))
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                SortedList<String, String> objects = m_Objects[className];
                foreach (String objXML in objects.Values)
                {
                    doc.LoadXml(objXML);
                    if (doc.SelectSingleNode(String.Format(CultureInfo.InvariantCulture, @"{0}[Name = ""{1}""]", className, name)) != null)
                        return objXML;
                }
            }
            return null;                // not found
        }

        /// <summary>
        /// Put object in the store
        /// </summary>
        /// <param name="typeName">Type of object being stored</param>
        /// <param name="xmlStr">Xml representation of the object.</param>
        internal void PutObject(String typeName, String xmlStr)
        {
            SortedList<String, String> objects;

            if (m_Objects.ContainsKey(typeName))
                objects = m_Objects[typeName];
            else
            {
                objects = new SortedList<String, String>();
                m_Objects[typeName] = objects;
            }

            //-- figure out if object already exists and replace it if so.

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(xmlStr);

            // First check whether object already has an ID and if so, then check at that location only.
            XmlNode node = xmlDoc.SelectSingleNode("*/ID");

            if (node != null && node.HasChildNodes && objects.ContainsKey(node.FirstChild.Value))
            {
                objects[node.FirstChild.Value] = xmlStr;
                m_fModified = true;
                return;
            }

            //-- Search each object in list for one with same name. If found then replace that object.

            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;

            String objName = xmlDoc.SelectSingleNode("*/Name").FirstChild.Value;

            foreach (String objXML in objects.Values)
            {
                xDoc.LoadXml(objXML);
                if (xDoc.SelectSingleNode(String.Format(CultureInfo.InvariantCulture, @"{0}[Name = ""{1}""]", typeName, objName)) != null)
                {
                    //-- Found match - grab the ID and use that ID and replace object.
                    //-- The existing or incoming object ID and or recreate XML object value with overwrite.
                    
                    String id = xDoc.SelectSingleNode(@"*/ID").FirstChild.Value;

                    xmlStr = AddID(xmlStr, id);     // Append the ID of the existing object.
                    objects[id] = xmlStr;

                    m_fModified = true;
                    return;
               }
            }

            Guid gid = Guid.NewGuid();//Add ID to identify object in the future
            String sid = gid.ToString("N");
            String xmlStrAddition = String.Format(CultureInfo.InvariantCulture, @"<{0}><ID>{1}</ID>{2}</{0}>", typeName, sid, xmlDoc.DocumentElement.InnerXml);

            //-- Nope - wasn't found. So add it.
            objects.Add(sid, xmlStrAddition);
            m_fModified = true;
        }

        /// <summary>
        /// Delete object.
        /// </summary>
        /// <param name="className">Type of object</param>
        /// <param name="parms">Parameters: 1st is reference to object name to be deleted.</param>
        internal void DeleteObject(String className, String[] parms)
        {
            if (!m_Objects.ContainsKey(className)) return;
            String id = parms[0];
            SortedList<String, String> objects = m_Objects[className];
            if (objects.ContainsKey(id))
            {
                objects.Remove(id);
                m_fModified = true;
            }
        }

        /// <summary>
        /// Save contents to XmlTextWriter.
        /// </summary>
        /// <param name="xml">XmlTextWriter stream to save content to.</param>
        internal void Save(XmlTextWriter xml)
        {
            s_Logger.Info("Save objects to file requested");

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;

            xml.WriteStartElement("Objects");
            foreach (SortedList<String, String> objects in m_Objects.Values)
            {
                foreach (String objXML in objects.Values)
                {
                    doc.LoadXml(objXML);
                    doc.WriteTo(xml);
                }
            }
            xml.WriteEndElement();

            s_Logger.InfoFormat(CultureInfo.InvariantCulture,"{0} object(s) saved", m_Objects.Count);
        }
        #endregion

        //=====================================================================

        #region Private Methods

        /// <summary>
        /// AddID appends an ID node to the document element.
        /// </summary>
        /// <param name="xml">Xml representation of the object.</param>
        /// <param name="id">ID value to append.</param>
        /// <returns>Xml with the ID node appended.</returns>
        private static String AddID(String xml, String id)
        {
            XmlDocument xDoc = new XmlDocument();
            xDoc.XmlResolver = null;

            xDoc.LoadXml(xml);
            XmlDocumentFragment fragment = xDoc.CreateDocumentFragment();
            fragment.InnerXml = string.Format(CultureInfo.InvariantCulture, @"<ID>{0}</ID>", id);
            xDoc.DocumentElement.AppendChild(fragment);
            return xDoc.OuterXml;
        }
        #endregion

        //=====================================================================

        #region Private Attributes

        private bool m_fModified = false;
        private Dictionary<String, SortedList<String, String>> m_Objects = new Dictionary<string, SortedList<string, string>>( StringComparer.CurrentCultureIgnoreCase);

        /// <summary>
        /// Indicates the contents of the cache need to be saved.
        /// </summary>
        public bool Modified { get { return m_fModified; } }

        private static readonly log4net.ILog s_Logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
