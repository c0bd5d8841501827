/*
 * Represents a metadata folder that is built from serialized XML. It holds the folder's type and a
 * set of child collections, one per kind of content item, each created the first time it is read.
 * The constructor reads only the "Type" element, then drops the parsed XML. CreateRootFolder and
 * CreateChildFolder each build a small XML document giving the new folder's name and parent ID,
 * and pass it to the broker's PutObject. ToXML and Update write this folder back the same way; if
 * the name has changed, Update first renames the folder in the content service. Refresh clears the
 * broker's metadata, nulls every collection and reads each property again so that each collection
 * is rebuilt.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using log4net;
using System.Reflection;
using GARRETRA.EC.Directory.Metadata;

namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        /// <summary>
        /// Contains information about an OMFolder object that exists in the metadata repository.
        /// </summary>
        public class OMFolder : OMBase
        {
            /// <summary>
            /// Parsing is case-insensitive, so a "Type" value of "shared" becomes Shared. A name
            /// that matches no member makes Enum.Parse throw, and the constructor reports this as
            /// missing metadata.
            /// </summary>
            public enum eType
            {
                Normal,
                Personal,
                System,
                Shared
            }

            /// <summary>
            /// In this class the logger is used only by DeleteContentFolder, to record a failed
            /// delete.
            /// </summary>
            private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

            /// <summary>
            /// Stays Normal, the default value 0, when the XML has no "Type" element or the element
            /// is empty.
            /// </summary>
            private eType m_Type;

            // Lazy initialised sub-collections
            private Collection m_Folders;
            // Server Objects
            private Collection m_SPs;
            /// <summary>
            /// Each collection field stays null until its property getter first runs. Refresh sets
            /// them all back to null and rebuilds them.
            /// </summary>
            private Collection m_IMaps;
            private Collection m_EGProjects;
            private Collection m_AMOExcelDocuments;
            private Collection m_AMOPPDocuments;
            private Collection m_AMOWordDocuments;
            private Collection m_OMDatasets;
            private Collection m_OMFiles;
            private Collection m_Dashboards;
            private Collection m_Indicators;
            private Collection m_Reports;
            private Collection m_StMReports;
            private Collection m_BIReports;

            /// <summary>
            /// Creates an instance from XML serialized metadata.
            /// </summary>
            /// <param name="xmlStr">An XML string</param> 
            /// <param name="parent">The container of this item</param>
            internal OMFolder(string xmlStr, Base parent)
                : base(xmlStr, parent, eNodeType.Tree, "Folder")
            {
                // Holds the name of the element being parsed so that the error message can name
                // it. It stays null if the failure happens before the first element is reached,
                // for example when the XML has no last child.
                string tag = null;

                try
                {
                    // Only the direct children of the document's last node are examined as folder
                    // properties.
                    XmlNodeList xon = m_XML.LastChild.ChildNodes;
                    // Parse folder information
                    foreach (XmlNode xn in xon)
                    {
                        tag = xn.Name;
                        // "Type" is the only element handled here. Every other element is skipped
                        // without error.
                        switch (xn.Name)
                        {
                            case "Type":
                                if (xn.FirstChild != null)
                                {
                                    m_Type = (eType)Enum.Parse(typeof(eType), xn.FirstChild.Value, true);
                                }
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every exception, including a bad Type value, is wrapped in a MetadataMissing
                    // error. For a folder named Sales that fails on its Type element, the message
                    // reads "Required metadata [Type] missing from OMFolder [Sales]".
                    string msg = string.Format(CultureInfo.InvariantCulture, "Required metadata [{0}] missing from {1} [{2}]",
                        tag, GetType().Name, m_Name);
                    throw new SDSException(eErrorCode.MetadataMissing, msg, e);
                }
                // The parsed XML is released once the type is read. Nothing else in this class
                // reads m_XML.
                m_XML = null;
            }


            //<summary>
            //Creates a top-level folder
            //</summary>
            //<param name="name">Root folder name</param>
            public string CreateRootFolder(string name)
            {
                // The name is made unique among the folders in the broker's root collection. The
                // name returned can therefore differ from the one requested, and callers should
                // use the returned value.
                name = m_Broker.Root.OMFolders.GenerateUniqueName(name);

                StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xtw = new XmlTextWriter(sw);

                xtw.Formatting = Formatting.Indented;

                xtw.WriteStartDocument();
                xtw.WriteStartElement("OMFolder");
                xtw.WriteElementString("Name", name);
                // ParentID is written with no value. CreateChildFolder writes this folder's m_ID
                // in the same place.
                xtw.WriteElementString("ParentID", null);
                xtw.WriteEndElement();
                xtw.WriteEndDocument();

                // The root folder is always stored under the OMFolder type and the fixed
                // "OMFolder" element, whatever the runtime type of this instance.
                m_Broker.PutObject(typeof(OMFolder), sw.ToString());

                return name;
            }

            //<summary>
            //Creates a child folder
            //</summary>
            //<param name="name">Folder name</param>
            public string CreateChildFolder(string name)
            {
                // Uniqueness is checked only against this folder's own children. Reading OMFolders
                // here loads that collection if it has not been loaded yet.
                name = OMFolders.GenerateUniqueName(name);

                StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xtw = new XmlTextWriter(sw);

                xtw.Formatting = Formatting.Indented;

                xtw.WriteStartDocument();
                // The element name and the type passed to PutObject both come from the runtime
                // type, unlike CreateRootFolder, which fixes them to OMFolder.
                xtw.WriteStartElement(GetType().Name);
                xtw.WriteElementString("Name", name);
                xtw.WriteElementString("ParentID", m_ID);
                xtw.WriteEndElement();
                xtw.WriteEndDocument();

                m_Broker.PutObject(GetType(), sw.ToString());

                return name;
            }

            /// <summary>
            /// Serializes the OMFolder to an XML string.
            /// </summary>
            /// <returns>An XML string of the OMFolder object.</returns>
            public override string ToXML()
            {
                StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xtw = new XmlTextWriter(sw);

                xtw.Formatting = Formatting.Indented;

                xtw.WriteStartDocument();
                // Name, Description and ID are written first, then the base ToXML overload adds
                // its own content inside the same element. The folder Type is not written.
                xtw.WriteStartElement("OMFolder");
                xtw.WriteElementString("Name", m_Name);
                xtw.WriteElementString("Description", m_Description);
                xtw.WriteElementString("ID", m_ID); 
                ToXML(xtw);
                xtw.WriteEndElement();
                xtw.WriteEndDocument();

                return sw.ToString();
            }

            /// <summary>
            /// Writes changes in the object to the repository and cache
            /// </summary>
            public override void Update()
            {
                // When the content service is OptionalLocalFiles, no content-service rename is
                // attempted, but the metadata is still written below.
                if(Broker.ContentServiceType != eContentService.OptionalLocalFiles)
                {
                    InitContentService();
                    // A rename is detected by comparing the current name with the name held when
                    // the object was loaded or last renamed.
                    if(m_OriginalName != m_Name)
                    {
                        // Path is read while m_Name holds the original name, so RenameFolder
                        // receives the path the folder had before the rename. The new name is
                        // restored before the call.
                        string tempDest = m_Name;
                        m_Name = m_OriginalName;
                        string orgPath = this.Path;
                        m_Name = tempDest;
                        m_ContentService.RenameFolder(orgPath, m_Name);
                        // Syncing the original name stops a second Update from renaming the folder
                        // again.
                        m_OriginalName = m_Name;
                    }
                }

                // The content folder is renamed before the metadata is written. If RenameFolder
                // throws, PutObject and base.Update are never reached.
                m_Broker.PutObject(GetType(), ToXML());
                base.Update();
            }

            /// <summary>
            /// Forces a refresh of this metadata object
            /// </summary>
            public override void Refresh()
            {
                // The broker's metadata is cleared before the collections are rebuilt, so the new
                // collections do not reuse the old metadata.
                m_Broker.MetadataManager.ClearMetadata();

                // Clear all sub-collections
                m_Folders = null;
                // Server Objects
                m_SPs = null;
                m_IMaps = null;
                m_EGProjects = null;
                m_AMOExcelDocuments = null;
                m_AMOPPDocuments = null;
                m_AMOWordDocuments = null;
                m_OMDatasets = null;
                m_OMFiles = null;
                m_Dashboards = null;
                m_Indicators = null;
                m_Reports = null;
                m_StMReports = null;
                m_BIReports = null;

                // Reading each property after nulling its field makes the getter build a fresh
                // Collection. Reading Reports also creates StMReports, which the next assignment
                // then reads back.
                m_Folders = OMFolders;
                // Server Objects
                m_SPs = StoredProcesses;
                m_IMaps = InformationMaps;
                m_EGProjects = EGProjects;
                m_AMOExcelDocuments = AMOExcelDocuments;
                m_AMOPPDocuments = AMOPPDocuments;
                m_AMOWordDocuments = AMOWordDocuments;
                m_OMDatasets = OMDatasets;
                m_OMFiles = OMFiles;
                m_Dashboards = Dashboards;
                m_Indicators = Indicators;
                m_Reports = Reports;
                m_StMReports = StMReports;
                m_BIReports = BIReports;
            }

            /// <summary>
            /// Deletes the content folder at this folder's Path with a trailing "/" appended. Any
            /// exception, including one from InitContentService, is caught and logged, so the
            /// caller continues as if the delete had succeeded.
            /// </summary>
            internal void DeleteContentFolder()
            {
                try
                {
                    InitContentService();
                    m_ContentService.DeleteFolder(string.Format(CultureInfo.InvariantCulture, "{0}/", Path));
                }
                catch
                {
                    s_Logger.Error("Cannot delete DAV content folder");
                }
            }

            /**************** Public Properties ***************/

            // Sub-collections of the OMFolder are only built only as they are referenced.
            // A reference also iniates the remote metadata call for each collection when
            // first called.

            /// <summary>
            /// Gets the folders collection containing OMFolder objects.
            /// </summary>
            public Collection OMFolders
            {
                get
                {
                    // Folder children are created with eNodeType.Tree, while every item collection
                    // in this class uses eNodeType.Branch. This folder's m_ID is passed as the
                    // parent key.
                    if (m_Folders == null)
                        m_Folders = new Collection("Folders", typeof(OMFolder), m_ID, this, eNodeType.Tree, true, false);

                    return m_Folders;
                }
            }

            ////Server Items
            /// <summary>
            /// Gets the StoredProcesses collection containing StoredProcess objects.
            /// </summary>
            public Collection StoredProcesses
            {
                get
                {
                    // Like every collection getter in this class, this one has no lock. It creates
                    // its collection once, on first read, and returns the same instance until
                    // Refresh clears it.
                    if (m_SPs == null)
                        m_SPs = new Collection("StoredProcesses", typeof(StoredProcess), m_ID, this, eNodeType.Branch, true, false);

                    return m_SPs;
                }
            }

            /// <summary>
            /// Gets the InformationMaps containing InformationMap objects.
            /// </summary>
            public Collection InformationMaps
            {
                get
                {
                    if (m_IMaps == null)
                        m_IMaps = new Collection("InformationMaps", typeof(InformationMap), m_ID, this, eNodeType.Branch, true, false);

                    return m_IMaps;
                }
            }

            /// <summary>
            /// Gets the Reports collection containing Report objects.
            /// </summary>
            public Collection Reports
            {
                get
                {
                    if (m_Reports == null)
                    {
                        m_Reports = new Collection("Reports", typeof(Report), m_ID, this, eNodeType.Branch, true, false);
                    }
                    // Reading Reports always reads StMReports as well, so that collection is
                    // created as a side effect of the first Reports access.
                    Collection test = StMReports;
                    if (test == null) m_Reports = null;

                    return m_Reports;
                }
            }

            /// <summary>
            /// Gets the StMReports collection containing StMReport objects.
            /// </summary>
            public Collection StMReports
            {
                get
                {
                    if(m_StMReports == null)
                        m_StMReports = new Collection("StMReports", typeof(StMReport), m_ID, this, eNodeType.Branch, true, false);
                    
                    return m_StMReports;
                }
            }

            /// <summary>
            /// Gets the BIReports collection containing BIReport objects.
            /// </summary>
            public Collection BIReports
            {
                get
                {
                    if (m_BIReports == null)
                        m_BIReports = new Collection("BIReports", typeof(BIReport), m_ID, this, eNodeType.Branch, true, false);

                    return m_BIReports;
                }
            }


            /// <summary>
            /// Gets the EGProjects collection containing EGProject objects.
            /// </summary>
            public Collection EGProjects
            {
                get
                {
                    if (m_EGProjects == null)
                        m_EGProjects = new Collection("EGProjects", typeof(EGProject), m_ID, this, eNodeType.Branch, true, false);

                    return m_EGProjects;
                }
            }

            /// <summary>
            /// Gets the AMOExcelDocuments collection containing AMOExcelDocument objects.
            /// </summary>
            public Collection AMOExcelDocuments
            {
                get
                {
                    if (m_AMOExcelDocuments == null)
                        m_AMOExcelDocuments = new Collection("AMOExcelDocuments",typeof(AMOExcelDocument), m_ID, this, eNodeType.Branch, true, false);

                     return m_AMOExcelDocuments;
                }
            }

            /// <summary>
            /// Gets the AMOWordDocuments collection containing AMOWordDocument objects.
            /// </summary>
            public Collection AMOWordDocuments
            {
                get
                {
                    if (m_AMOWordDocuments == null)
                        m_AMOWordDocuments = new Collection("AMOWordDocuments", typeof(AMOWordDocument), m_ID, this, eNodeType.Branch, true, false);

                    return m_AMOWordDocuments;
                }
            }

            /// <summary>
            /// Gets the AMOPPDocuments collection containing AMOPPDocument objects.
            /// </summary>
            public Collection AMOPPDocuments
            {
                get
                {
                    if (m_AMOPPDocuments == null)
                        m_AMOPPDocuments = new Collection("AMOPPDocuments",typeof(AMOPPDocument), m_ID, this, eNodeType.Branch, true, false);

                    return m_AMOPPDocuments;
                }
            }

            /// <summary>
            /// Gets the OMDatasets collection containing OMDataset objects.
            /// </summary>
            public Collection OMDatasets
            {
                get
                {
                    if (m_OMDatasets == null)
                        m_OMDatasets = new Collection("OMDatasets", typeof(OMDataset), m_ID, this, eNodeType.Branch, true, false);

                    return m_OMDatasets;
                }
            }

            /// <summary>
            /// Gets the OMFiles collection containing OMFile objects.
            /// </summary>
            public Collection OMFiles
            {
                get
                {
                    if (m_OMFiles == null)
                        m_OMFiles = new Collection("OMFiles", typeof(OMFile), m_ID, this, eNodeType.Branch, true, false);

                    return m_OMFiles;
                }
            }

            //Enterprise Content
            public Collection Dashboards
            {
                get
                {
                    if (m_Dashboards == null)
                        m_Dashboards = new Collection("Dashboards", typeof(Dashboard), m_ID, this, eNodeType.Branch, true, false);

                    return m_Dashboards;
                }
            }

            public Collection Indicators
            {
                get
                {
                    if (m_Indicators == null)
                        m_Indicators = new Collection("Indicators", typeof(Indicator), m_ID, this, eNodeType.Branch, true, false);

                    return m_Indicators;
                }
            }

            /// <summary>
            /// Gets a value indicating the type of folder this is, either <b>Normal</b>, <b>Personal</b>, <b>System</b>, or <b>Shared</b>.
            /// </summary>
            public eType Type
            {
                // Set only by the constructor from the "Type" element. It cannot be changed
                // through this class.
                get { return m_Type; }
            }
        }
    }
}
