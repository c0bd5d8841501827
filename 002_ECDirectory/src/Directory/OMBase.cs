using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml;
using System.IO;
using System.Globalization;
using log4net;
using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    ///     Base class for OMs
    /// </summary>
    public class OMBase : Base, IDisposable
    {
        /// <summary>
        ///     Char used to seperate path elements 
        /// </summary>
        protected const char    c_GARRETRAPathDelimiter = '/';

        /// <summary>
        ///     When the OM was created on the server
        /// </summary>
        private DateTime            m_Created;

        /// <summary>
        ///     When the OM was last modified on the server
        /// </summary>
        private DateTime            m_Modified;

        /// <summary>
        ///     List of users and groups that have access to OM
        /// </summary>
        private Collection<Identity>    m_AccessList;

        /// <summary>
        ///     Root path of OM 
        /// </summary>
        private string              m_RootPath;

        /// <summary>
        ///     Unique GUID identifying the OM
        /// </summary>
        private string              m_GUID;

        /// <summary>
        ///     Current version of the OM
        /// </summary>
        private double              m_Version;

        /// <summary>
        ///     Gets the keywords list for this object.
        /// </summary>
        /// <remarks>Note: list is populated in constructor</remarks>
        private List<string> m_Keywords = new List<string>();

        /// <summary>
        ///     Gets the responsible parties list for this object.
        /// </summary>
        /// <remarks>Note: list is populated in constructor</remarks>
        private List<ResponsibleParty> m_ResponsibleParties = new List<ResponsibleParty>();

        /// <summary>
        ///     Flag to determine if the instance is disposed
        /// </summary>
        private bool m_fDisposed;
        
        /// <summary>
        ///     User friendly version of OM type 
        /// </summary>
        internal string             m_PublicType;

        /// <summary>
        ///     Reference to content service
        /// </summary>
        internal IContentService    m_ContentService;


        /// <summary>
        ///     Ctor
        /// </summary>
        protected OMBase()
        {}

        /// <summary>
        ///     Ctor with params
        /// </summary>
        /// <param name="xml">XML that fully describes the instance.</param>
        /// <param name="parent">Parent Base object.</param>
        /// <param name="nodeType">Type of the node.</param>
        /// <param name="publicType">Public type.</param>
        /// <exception cref="T:GARRETRA.EC.Utilities.SDSException">
        ///     <list type="table">
        ///         <listheader>
        ///             <term>Exception</term>
        ///             <description>Condition</description>
        ///         </listheader>
        ///         <item>
        ///             <term><see cref="T:GARRETRA.EC.Utilities.SDSException"/></term>
        ///             <description>Error parsing the properties in <paramref name="xml"/>.</description>
        ///         </item>
        ///     </list>
        /// </exception>
        protected OMBase(string xml, Base parent, Base.eNodeType nodeType, string publicType)
            : base(xml, parent, nodeType)
        {
            m_Keywords = new List<string>();
            m_ResponsibleParties = new List<ResponsibleParty>();

            // save type
            m_PublicType = publicType;
            
            try
            {
                // parse out props, each node is a property, each subnode a val
                XmlNodeList properties = m_XML.LastChild.ChildNodes;
                foreach (XmlNode property in properties)
                {
                    switch (property.Name)
                    {
                        // path
                        case "RootPath":
                            m_RootPath = property.FirstChild.Value;
                            break;

                        // created
                        case "CreateDate":
                            m_Created = ParseMetadataDateString(property.FirstChild.Value);
                            break;

                        // modified
                        case "ModifyDate":
                            m_Modified = ParseMetadataDateString(property.FirstChild.Value);
                            break;

                        // version
                        case "Version":
                            if (property.FirstChild != null)
                                m_Version = double.Parse(property.FirstChild.Value, CultureInfo.InvariantCulture);
                            break;

                        // responsible parties
                        case "ResponsibleParties":
                            foreach (XmlNode item in property.ChildNodes)
                                m_ResponsibleParties.Add(new ResponsibleParty(item.Attributes["Name"].Value,
                                                                              item.Attributes["DisplayName"].Value,
                                                                              item.Attributes["Role"].Value));
                            break;

                        // keywords
                        case "Keywords":
                            if (property.FirstChild != null)
                            {
                                // reset the collection
                                m_Keywords.Clear();

                                foreach (XmlNode keyword in property.ChildNodes)
                                    m_Keywords.Add(keyword.FirstChild.Value);
                            }
                            break;

                        // GUID
                        case "GUID":
                            m_GUID = property.FirstChild.Value;
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception exc)
            {
                SDSException e = new SDSException(eErrorCode.XMLParse, exc);
                e.Data["xml"] = xml;
                throw e;
            }
        }

        /// <summary>
        ///     XML serializer helper
        /// </summary>
        protected void ToXML(XmlWriter xml)
        {
            // serialize access list if exists
            if (m_AccessList != null && m_AccessList.Count > 0)
            {
                xml.WriteStartElement("AccessList");

                foreach (Identity identity in m_AccessList)
                {
                    xml.WriteStartElement(identity.GetType().Name);
                    xml.WriteAttributeString("Name", identity.Name);
                    xml.WriteAttributeString("ID", identity.ID);
                    String strAccess = null;
                    if (identity.ReadAccess)
                        strAccess += "R";
                    if (identity.WriteAccess)
                        strAccess += "W";
                    xml.WriteAttributeString("Access", strAccess);
                    xml.WriteEndElement();  // identity
                }

                xml.WriteEndElement();  // AccessList
            }
        }

        /// <summary>
        ///     Inits the content service.
        /// </summary>
        protected void InitContentService()
        {
            // already have service?
            if (m_ContentService != null)
                return;

            // create service
            switch (Broker.ContentServiceType)
            {
                case eContentService.WIP:
                    m_ContentService = new WIPContentService(Broker);
                    break;

                case eContentService.DAV:
                    m_ContentService = new DAVContentService(new Uri(SystemSettings.Get("Directory.DAVURI")));
                    break;

                case eContentService.File:
                    m_ContentService = new FileContentService(SystemSettings.Get("Directory.FileURI"));
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        ///     Normalizes the folder SBIP.
        /// </summary>
        /// <param name="sbip">The SBIP.</param>
        /// <returns>Normalized SBIP</returns>
        public static string NormalizeFolderSBIP(string sbip)
        {
            // trim metaserver
            if (sbip.ToUpperInvariant().StartsWith("SBIP://METASERVER"))
                sbip = sbip.Substring("SBIP://METASERVER".Length);
            
            // trim whitespace
            sbip = sbip.Trim();

            // prepend leading '/'
            if (!sbip.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                sbip = sbip.Insert(0, "/");

            // does the SBIP already end with (Folder)
            if (sbip.EndsWith("(Folder)", StringComparison.OrdinalIgnoreCase))
                return sbip;
            
            // append (Folder)
            return String.Format(CultureInfo.InvariantCulture, "{0}(Folder)", sbip);
        }

        /// <summary>
        ///     Normalizes the file SBIP.
        /// </summary>
        /// <param name="sbip">The SBIP.</param>
        /// <returns>Normalized SBIP</returns>
        public static string NormalizeFileSBIP(string sbip)
        {
            // trim metaserver
            if (sbip.ToUpperInvariant().StartsWith("SBIP://METASERVER"))
                sbip = sbip.Substring("SBIP://METASERVER".Length);

            // trim whitespace
            sbip = sbip.Trim();

            // prepend leading '/'
            if (!sbip.StartsWith("/", StringComparison.OrdinalIgnoreCase))
                sbip = sbip.Insert(0, "/");

            // does the SBIP already end with )
            if (sbip.EndsWith(")", StringComparison.OrdinalIgnoreCase))
                return sbip;

            // get file extension
            string ext = System.IO.Path.GetExtension(sbip);
            return String.Format(CultureInfo.InvariantCulture, "{0}({1})", sbip, Util.ExtToPublicType(ext));
        }

        /// <summary>
        ///     Date created
        /// </summary>
        public DateTime Created
        { 
            get { return m_Created; } 
        }

        /// <summary>
        ///     Date last modified
        /// </summary>
        public DateTime LastModified
        { 
            get { return m_Modified; }
        }

        /// <summary>
        ///     Path to current folder (ie no name)
        /// </summary>
        public string Path
        {
            get 
            { 
                if (m_Parent.NodeType == eNodeType.Root)
                    return m_RootPath;
                else
                    return String.Format(CultureInfo.InvariantCulture, 
                        "{0}{1}{2}", ((OMFolder)m_Parent).Path, c_GARRETRAPathDelimiter, m_Name);
            }
        }

        /// <summary>
        ///     Getter for SBIP.  Always of the form /Folder/Folder/Name(Type) - leading 'SBIP://METASERVER' trimmed
        /// </summary>
        /// <value>The SBIP.</value>
        public string SBIP
        { 
            get { return String.Format(CultureInfo.InvariantCulture, "{0}({1})", Path, m_PublicType); }
        }

        /// <summary>
        ///     Getter for GUID
        /// </summary>
        /// <value>The GUID.</value>
        public string GUID
        {
            get { return m_GUID; }
        }

        /// <summary>
        ///     Getter for version
        /// </summary>
        public double Version
        {
            get { return m_Version; }
        }
        
        /// <summary>
        ///     Gets the access list.
        /// </summary>
        /// <value>The access list.</value>
        public Collection<Identity> AccessList
        {
            get
            {
                // rebuild access list
                m_AccessList = new Collection<Identity>();
                if (m_ID == null)
                    return m_AccessList;

                Collection col = new Collection("Access", typeof(Identity), m_ID, this, 
                    eNodeType.Branch, true, false);

                foreach(Identity identity in col)
                    m_AccessList.Add(identity);

                return m_AccessList;
            }
        }

        /// <summary>
        ///     Read-only collection of keywords.
        /// </summary>
        public ReadOnlyCollection<string> Keywords
        {
            get { return new ReadOnlyCollection<string>(m_Keywords); }
        }

        /// <summary>
        ///     Read-only collection of reponsible parties.
        /// </summary>
        public ReadOnlyCollection<ResponsibleParty> ResponsibleParties
        {
            get { return new ReadOnlyCollection<ResponsibleParty>(m_ResponsibleParties); }
        }
        
        /// <summary>
        ///     Months of the year
        /// </summary>
        protected enum eMonth
        { 
            Jan = 1,
            Feb,
            Mar,
            Apr,
            May,
            Jun,
            Jul,
            Aug,
            Sep,
            Oct,
            Nov,
            Dec
        };

        /// <summary>
        /// Releases the resources held by the instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes of the instance.
        /// </summary>
        /// <param name="disposing">Set to <c>true</c> if called from <see cref="Dispose()"/>.</param>
        private void Dispose(bool disposing)
        {
            if (m_fDisposed)
                return;

            m_fDisposed = true;

            if (disposing)
            {
                // free managed resources
                if (m_ContentService is IDisposable)
                    ((IDisposable)m_ContentService).Dispose();
            }
        }

        /// <summary>
        ///     Takes date from metadata and makes a DateTime object
        /// </summary>
        private static DateTime ParseMetadataDateString(string date)
        {
            // note that metadata dates aren't returned in the same format as other data (ie 01JAN1999:...)

            try
            {
                string[] dateComps = date.Split(new char[] { ':' }, 4);
                int day  = int.Parse(dateComps[0].Substring(0, 2), CultureInfo.InvariantCulture);
                int year = int.Parse(dateComps[0].Substring(5, 4), CultureInfo.InvariantCulture);
                int month = (int)Enum.Parse(typeof(eMonth), dateComps[0].Substring(2, 3), true);
                int hours = int.Parse(dateComps[1], CultureInfo.InvariantCulture);
                int mins  = int.Parse(dateComps[2], CultureInfo.InvariantCulture);
                int secs  = int.Parse(dateComps[3], CultureInfo.InvariantCulture);
                return new DateTime(year, month, day, hours, mins, secs);
            }
            catch
            {
                return new DateTime(1970, 1, 1);
            }
        }

        #region [stuff]

        /// <summary>
        ///     Encapsulates a responsible party and their role
        /// </summary>
        public class ResponsibleParty
        {
            /// <summary>
            ///     Ctor
            /// </summary>
            /// <param name="name">The name of the party.</param>
            /// <param name="displayName">The display name of the party.</param>
            /// <param name="role">The role of the party.</param>
            public ResponsibleParty(string name, string displayName, string role)
            {
                Name = name;
                DisplayName = displayName;
                Role = role;
            }

            /// <summary>
            ///     Gets the name of the party.
            /// </summary>
            /// <value>The name.</value>
            public string Name
            { 
                get; 
                private set;
            }

            /// <summary>
            ///     Gets the display name of the party.
            /// </summary>
            /// <value>The display name.</value>
            public string DisplayName
            { 
                get; 
                private set;
            }

            /// <summary>
            ///     Gets the role of the party.
            /// </summary>
            /// <value>The role.</value>
            public string Role
            { 
                get; 
                private set;
            }
        }

        #endregion
    }
}
