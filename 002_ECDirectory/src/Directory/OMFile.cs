using System;
using System.IO;
using System.Xml;
using System.Reflection;
using System.Globalization;
using log4net;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Generic file type (all object files inherit from this)
    /// </summary>
    public class OMFile : OMBase
    {
        /// <summary>
        ///     Logger
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        ///     Ctor
        /// </summary>
        internal OMFile()
            : this("Document")
        { }

        /// <summary>
        ///     Ctor from type
        /// </summary>
        internal OMFile(string publicType)
        {
            m_PublicType = publicType;
        }

        /// <summary>
        ///     Ctor from XML
        /// </summary>
        /// <param name="xmlStr">The XML representing the OMFile to create.</param>
        /// <param name="parent">The parent object.</param>
        internal OMFile(string xmlStr, Base parent)
            : this(xmlStr, parent, "Document")
        {
        }

        /// <summary>
        /// Ctor from XML
        /// </summary>
        /// <param name="xmlStr">The XML representing the OMFile to create.</param>
        /// <param name="parent">The parent object.</param>
        /// <param name="publicType">The public type of the object.</param>
        internal OMFile(string xmlStr, Base parent, string publicType)
            : base(xmlStr, parent, eNodeType.Leaf, publicType)
        {
            m_PublicType = publicType;
        }

        /// <summary>
        ///     Retrieves file contents for this instance from the directory server, writes the content to a file and places 
        ///     it at the <paramref name="localFolderPath"/> folder.
        /// </summary>
        /// <param name="localFolderPath">The local folder path.</param>
        /// <exception cref="T:InvalidOperationException">
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Exception</term>
        ///             <description>Condition</description>
        ///         </listheader>
        ///         <item>
        ///             <term><see cref="T:InvalidOperationException"/></term>
        ///             <description><see cref="P:GARRETRA.EC.Directory.Model.OMBase.Broker"/> indicates the content service type is <c>WIP</c>.</description>
        ///         </item>
        ///         <item>
        ///             <term><see cref="T:InvalidOperationException"/></term>
        ///             <description><see cref="P:GARRETRA.EC.Directory.Model.OMBase.m_PublicType"/> is <c>null</c>.</description>
        ///         </item>
        ///         <item>
        ///             <term><see cref="T:InvalidOperationException"/></term>
        ///             <description><see cref="IContentService.DownloadItemToPath"/> failed.  If this was called from the <c>Desktop</c>
        ///             this method was most likely called on a non-saved instance or no connection to DAV was avaialble.</description>
        ///         </item>
        ///     </list>
        /// </exception>
        public void GetContent(string localFolderPath)
        {
            // These checks run before InitContentService, so an unusable configuration fails
            // without touching DAV.
            if (Broker.ContentServiceType == eContentService.WIP)
                throw new InvalidOperationException("DAV content services must be configured to retrieve project");
            if (m_PublicType == null)
                throw new InvalidOperationException("GetContent call invalid on new project not yet saved to DAV");

            InitContentService();
            // The target is folder, separator, Name; for example "C:\tmp" and "Report" give
            // "C:\tmp\Report". A trailing separator on localFolderPath produces a doubled
            // separator.
            try
            {
                // DAV
                m_ContentService.DownloadItemToPath(SBIP, String.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", localFolderPath, System.IO.Path.DirectorySeparatorChar, Name));
            }
            catch(Exception e)
            {
                // log call failure and rethrow message
                s_Logger.Error("DAV service call failed");
                s_Logger.Error("Message from exception follows:");
                s_Logger.Error("  " + e.Message);
                // Only the message is logged; the full exception stays available as the inner
                // exception.
                throw new InvalidOperationException("DAV call to get content failed.", e);
            }
        }

        #region [overrides]

        /// <summary>
        ///     Serialize OMFile to XML
        /// </summary>
        public override string ToXML()
        {
            // XmlTextWriter over a StringWriter declares encoding="utf-16" in the XML header,
            // because that is the StringWriter's encoding.
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            XmlTextWriter xml = new XmlTextWriter(sw);
            xml.Formatting = System.Xml.Formatting.Indented;

            // doc start
            xml.WriteStartDocument();
            xml.WriteStartElement("OMFile");

            xml.WriteElementString("Name", Name);
            xml.WriteElementString("Description", Description);

            // ID and Parent ID are needed by server
            xml.WriteElementString("ID", ID);
            // Parent must be an OMFolder; a null parent throws NullReferenceException here.
            xml.WriteElementString("ParentID", ((OMFolder)Parent).ID);

            // serialize metadata
            base.ToXML(xml);
            
            // doc end
            xml.WriteEndElement();
            xml.WriteEndDocument();

            return sw.ToString();
        }

        /// <summary>
        ///     Persist current object on desktop to directory metadata (creates or updates)
        /// </summary>
        public override void Update()
        {
            if (Broker.ContentServiceType == eContentService.WIP)
                throw new InvalidOperationException("DAV content services must be configured to save project");

            if (Name == null)
                throw new InvalidOperationException("Name must be specified before calling Update");
            // A document without an ID needs content to upload; once an ID exists, metadata can be
            // updated without a ContentPath.
            if (ID == null && String.IsNullOrEmpty(ContentPath))
                throw new InvalidOperationException("Content path must be specified before calling Update");
            if (Parent == null)
                throw new InvalidOperationException("Location must be specified before calling Update");

            // create ID for the doc before we post update - server doesn't ;)
            if (m_ID == null && m_OriginalName != null)     // saved before in this session: the folder lists it now
                ((OMFolder)m_Parent).Refresh();
            // Looks up the ID under the original name, because the folder still lists the document
            // that way until a rename is committed. NameToID returns any cached m_ID unchanged,
            // and null for a document the folder does not list.
            m_ID = NameToID(m_OriginalName ?? Name); 

            bool fIsNewDoc = false;
            // A null m_OriginalName marks the first Update on this instance; that call is treated
            // as creating a new document.
            if (m_OriginalName == null)     // first update call for doc?
            {
                m_OriginalName = Name; 
                fIsNewDoc = true;
            }
            // renaming an existing doc
            else if (m_OriginalName != Name)
            {
                // temporarily change the name value to get the SBIP of the existing DAV object
                string tempName = Name;
                // SBIP is derived from Name, so Name is swapped briefly to read the old path and
                // restored before the new SBIP is read.
                Name = m_OriginalName;
                string originalSBIP = SBIP;
                Name = tempName;
                // Last path segment of the new SBIP, for example "/a/b/Report" gives "Report"; it
                // is used only in the log line.
                string newTitle = SBIP.Substring((SBIP.LastIndexOf('/') + 1));

                s_Logger.Info(String.Format(CultureInfo.InvariantCulture, "Renaming DAV content: DAV path = {0}, new name = {1}", originalSBIP, newTitle));

                // rename DAV object to match
                InitContentService();
                // DAV is renamed before the directory entry. If RenameItem throws, m_OriginalName
                // keeps the old name, so the next Update attempts the rename again.
                m_ContentService.RenameItem(originalSBIP, Name);
                
                // commit changes in directory
                Broker.PutObject(GetType(), ToXML());

                // reset origname for future saves
                m_OriginalName = Name;
                // A rename with no new content stops after the metadata commit. With ContentPath
                // set, the entry is put again and the content uploaded under the new name.
                if (String.IsNullOrEmpty(ContentPath))
                    return;
            }

            // not a name change - Update directory entry or create if new
            Broker.PutObject(GetType(), ToXML());

            // DAV - create or update
            try
            {
                // The directory entry is already written at this point; a DAV failure does not
                // roll it back.
                InitContentService();
                m_ContentService.CreateOrUpdateItem(SBIP, ContentPath);
            }
            catch (Exception e)
            {
                // refresh the folder if we failed on a new doc save and propagate exception
                if (fIsNewDoc)
                {
                    // After a failed first save, the parent is refreshed so its listing matches
                    // what the server now holds.
                    OMFolder f = (OMFolder)m_Parent;
                    f.Refresh();
                }

                // log call failure and rethrow message
                s_Logger.Error("DAV service call failed");
                s_Logger.Error("Message from exception follows:");
                s_Logger.Error("  " + e.Message);
                // Callers get the DAV path and local content path through Data for diagnosis.
                SDSException ex = new SDSException(eErrorCode.GARRETRAOperation, e);
                ex.Data["sbip"] = SBIP;
                ex.Data["ContentPath"] = ContentPath;
                throw ex;
            }
        }

        #endregion

        /// <summary>
        ///     Deletes content from the specified path
        /// </summary>
        internal void DeleteContent()
        {
            InitContentService();
            m_ContentService.DeleteItem(SBIP);
        }

        /// <summary>
        ///     Converts a name to an object ID for this OMFile
        /// </summary>
        internal virtual string NameToID(string name)
        {
            // Once an ID is known, the name argument is ignored.
            if (m_ID != null)
                return m_ID;

            // otherwise attempt to locate it in parent folder
            OMFolder p = (OMFolder)m_Parent;
            if (p.OMFiles.Contains(name))
                return ((OMFile)(p.OMFiles[name])).ID;
            else
                return null;
        }

        /// <summary>
        ///     Location get/set
        /// </summary>
        public OMFolder Location
        {
            get { return m_Parent as OMFolder; }
            set 
            {
                // Location can be set only once. Assigning again throws, even when the same folder
                // is given.
                if (m_Parent != null)
                    throw new InvalidOperationException("Project location cannot be altered");
                m_Parent = value;
            }
        }

        /// <summary>
        ///     Path to folder or document used to "create" this object
        /// </summary>
        public string ContentPath { get; set; }
    }
}
