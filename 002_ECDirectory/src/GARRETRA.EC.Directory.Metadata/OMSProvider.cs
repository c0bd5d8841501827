/*
 * Sets up the OMS provider's session and answers its security and action queries, all through the
 * metadata calls of IOMSObject and XML read or written here. Initialize fills the repository map
 * and the connected person; GetLogin returns null while that person is unset. The login, identity
 * and action lookups each fetch an object tree with a template naming the attributes and
 * associations wanted, walk its associations, and return small XML fragments built with
 * XmlTextWriter. PutAccessControls is the one writer here: it deletes an object's access entries
 * and then writes a new set through UpdateObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Security;
using System.Xml;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Connection start-up, logins, access controls, identities and actions of the OMS provider.
    /// </summary>
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        /// <summary>
        /// Templates for GetActions. A component brings its software trees; a tree brings its sub
        /// trees, members and properties; an action brings its name, description, type and
        /// identifier; and a property brings the default value that AddActions reads as a category
        /// name.
        /// </summary>
        private const string c_ActionTemplates =
            "<SoftwareComponent Name=\"\"><SoftwareTrees/></SoftwareComponent>" +
            "<Tree Name=\"\"><SubTrees/><Members/><Properties/></Tree>" +
            "<ApplicationAction Name=\"\" Desc=\"\" ActionType=\"\" ActionIdentifier=\"\"/>" +
            "<Property Name=\"\" PropertyName=\"\" DefaultValue=\"\"/>";

        /// <summary>
        /// Reads the repositories, the connected user's person and the BIP service, and sets up the folder cache.
        /// </summary>
        private void Initialize()
        {
            string repositories;
            // The repository list comes back as XML; its last child is taken as the root whose
            // children are the repositories, each expected to carry Id and Name attributes.
            m_iOMI.GetRepositories(out repositories, 0, String.Empty);
            XmlDocument xd = new XmlDocument();
            xd.LoadXml(repositories);
            // Cleared first so a repeated Initialize drops repositories no longer listed. Keys and
            // values are both the repository ID.
            m_RepositoriesById.Clear();
            foreach (XmlNode repository in xd.LastChild.ChildNodes)
            {
                string id = repository.Attributes["Id"].Value;
                m_RepositoriesById[id] = id;
                // If several repositories are named Foundation, the last one read wins; with none,
                // m_FoundationID keeps its earlier value.
                if (repository.Attributes["Name"].Value == "Foundation")
                {
                    m_FoundationID = id;
                }
            }

            // The person whose login the connection used (the current OS user when integrated)
            string search = String.Format(CultureInfo.InvariantCulture,
                "<XMLSelect search=\"Person[Logins/Login[@UserID='{0}']]\"/><Templates>{1}</Templates>",
                SecurityElement.Escape(String.IsNullOrEmpty(m_Userid) ? Environment.UserName : m_Userid), OMSTemplates.Person);
            // The search matches a person by any login with that user ID, escaped for XML; if
            // several persons match, only the first is kept.
            Collection<OMSObject> persons = m_iOMSObject.GetObjects("Person", search);
            m_OMSPerson = persons.Count > 0 ? persons[0] : null;
            // With no matching person, UserName becomes PUBLIC and m_OMSPerson stays null, so
            // GetLogin returns null for every domain.
            UserName = (m_OMSPerson == null) ? "PUBLIC" : m_OMSPerson.Name;

            GetServices();
            InitCache();
        }

        /// <summary>
        /// Returns the LOGIN XML of the connected user's login for the authentication domain parms[0]
        /// (its own logins first, then its groups'), or null when there is none.
        /// </summary>
        private string GetLogin(string[] parms, out string loginID)
        {
            loginID = null;
            if (m_OMSPerson == null)
            {
                return null;
            }

            const string templates = "<Templates><Person Name=\"\"><Logins/><IdentityGroups/></Person>" +
                "<IdentityGroup Name=\"\"><Logins/></IdentityGroup><Login UserID=\"\" Password=\"\"><Domain/></Login>" +
                "<AuthenticationDomain Name=\"\"/></Templates>";
            // Fetched again with this template so the person's logins with their domains and
            // passwords, and its groups with their logins, come back.
            OMSObject person = m_iOMSObject.GetObject("Person", m_OMSPerson.ID, String.Empty, templates);
            // The person comes first, so its own login for the domain wins over a group's. Groups
            // follow in the order the server returns them, and the first matching login ends the
            // search.
            List<OMSObject> owners = new List<OMSObject> { person };
            if (person.Associations.ContainsKey("IdentityGroups"))
            {
                owners.AddRange(person.Associations["IdentityGroups"].Objects);
            }

            foreach (OMSObject owner in owners)
            {
                if (!owner.Associations.ContainsKey("Logins"))
                {
                    continue;
                }
                foreach (OMSObject login in owner.Associations["Logins"].Objects)
                {
                    // Domain names compare ordinally and case-insensitively: a login in domain
                    // DefaultAuth matches parms[0] given as defaultauth.
                    if (String.Compare(login.GetAttributeFromPath("Domain/*/Name"), parms[0], StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        continue;
                    }
                    loginID = login.ID;
                    StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
                    XmlTextWriter xtw = new XmlTextWriter(sw);
                    xtw.WriteStartElement("LOGIN");
                    xtw.WriteElementString("ID", login.ID);
                    xtw.WriteElementString("AuthDomain", parms[0]);
                    xtw.WriteElementString("Userid", login.Attributes["UserID"]);
                    // A login without a Password attribute still gets a Password element, left
                    // empty.
                    xtw.WriteElementString("Password", GetDefaultLoginPassword(login));
                    // The Group element is written only for a login reached through an identity
                    // group, and it names that group.
                    if (!object.ReferenceEquals(owner, person))
                    {
                        xtw.WriteElementString("Group", owner.Name);
                    }
                    xtw.WriteEndElement();
                    return sw.ToString();
                }
            }
            return null;
        }

        private static string GetDefaultLoginPassword(OMSObject login)
        {
            return login.Attributes.ContainsKey("Password") ? login.Attributes["Password"] : String.Empty;
        }

        /// <summary>
        /// True when the folder has no sub folders and no members.
        /// </summary>
        private bool IsFolderEmpty(string folderID)
        {
            // One server request per association, SubTrees then Members; a non-empty SubTrees
            // returns false before Members is asked for.
            foreach (string association in new[] { "SubTrees", "Members" })
            {
                XmlDocument response = new XmlDocument();
                response.LoadXml(DoRequest(String.Format(CultureInfo.InvariantCulture, OMSTemplates.FolderCheck,
                    GetRepositoryForObject(folderID), folderID, association)));
                // A response without a Tree under Objects counts as empty for that association, as
                // does a Tree whose association element has no children.
                XmlNode tree = response.SelectSingleNode("//Objects/Tree");
                if (tree != null && tree.SelectSingleNode(association + "/*") != null)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces the access controls of an object with one entry per identity of an AccessList
        /// (&lt;User|Group Name="" ID="" Access="RW"/&gt;): R grants Read, W grants WriteMetadata, others are denied.
        /// </summary>
        private void PutAccessControls(string className, string id, XmlNode accessList)
        {
            // Every existing access entry is deleted before the new ones are written, so the new
            // list replaces the old one rather than adding to it.
            OMSObject current = m_iOMSObject.GetObject(className, id, "<AccessControls/>", "<Templates><AccessControlEntry Name=\"\"/></Templates>");
            if (current.Associations.ContainsKey("AccessControls"))
            {
                foreach (OMSObject ace in current.Associations["AccessControls"].Objects)
                {
                    m_iOMSObject.DeleteObject("AccessControlEntry", ace.ID, String.Empty);
                }
            }

            // The update object carries only the class, the ID and the new AccessControls
            // association, and is passed with no old object.
            OMSObject obj = new OMSObject(className, id);
            OMSAssociation aces = new OMSAssociation("AccessControls");
            foreach (XmlNode identity in accessList.ChildNodes)
            {
                // A missing Access attribute counts as empty, so that identity gets both
                // permissions denied.
                string access = (identity.Attributes["Access"] == null) ? String.Empty : identity.Attributes["Access"].Value;
                OMSObject ace = new OMSObject("AccessControlEntry");
                OMSAssociation identities = new OMSAssociation("Identities");
                // A User element maps to Person, and any other element name is taken as an
                // IdentityGroup; the ID attribute is read without a check.
                identities.Objects.Add(new OMSObject(identity.Name == "User" ? "Person" : "IdentityGroup", identity.Attributes["ID"].Value));
                ace.AddAssociation(identities.Name, identities);
                OMSAssociation permissions = new OMSAssociation("Permissions");
                foreach (string permission in new[] { "Read", "WriteMetadata" })
                {
                    OMSObject p = new OMSObject("Permission");
                    p.Name = permission;
                    // A permission is granted when Access holds its first letter, case-sensitive.
                    // Access R grants Read and denies WriteMetadata, RW grants both, and r denies
                    // both.
                    p.AddAttribute("Type", access.Contains(permission.Substring(0, 1)) ? "Grant" : "Deny");
                    permissions.Objects.Add(p);
                }
                ace.AddAssociation(permissions.Name, permissions);
                aces.Objects.Add(ace);
            }
            obj.AddAssociation(aces.Name, aces);
            m_iOMSObject.UpdateObject(null, obj.ToXML(), String.Empty);
        }

        /// <summary>
        /// The identities in the access controls of the object parms[2] of model class parms[0], as
        /// User/Group XML with the access granted to each (R, W).
        /// </summary>
        private List<string> GetIdentities(string[] parms)
        {
            string className;
            // Maps the model class in parms[0] to the metadata class queried. The three report
            // classes and the information map share Transformation, and any unlisted type falls
            // back to ClassifierMap.
            switch (parms[0])
            {
                case "OMFolder": className = "Tree"; break;
                case "OMFile": className = "Document"; break;
                case "OMDataset": className = "PhysicalTable"; break;
                case "OMCube": className = "Cube"; break;
                case "Report":
                case "StMReport":
                case "BIReport":
                case "InformationMap": className = "Transformation"; break;
                default: className = "ClassifierMap"; break;
            }
            const string templates = "<Templates><AccessControlEntry Name=\"\"><Identities/><Permissions/></AccessControlEntry>" +
                "<Person Name=\"\" DisplayName=\"\"/><IdentityGroup Name=\"\" DisplayName=\"\"/><Permission Name=\"\" Type=\"\"/></Templates>";
            OMSObject obj = m_iOMSObject.GetObject(className, parms[2], "<AccessControls/>", templates);

            // Keyed by identity ID so that an identity named in several access entries is merged
            // into one; the order list keeps first-seen order for the output.
            Dictionary<string, AccessInfo> access = new Dictionary<string, AccessInfo>();
            List<string> order = new List<string>();
            if (obj.Associations.ContainsKey("AccessControls"))
            {
                foreach (OMSObject ace in obj.Associations["AccessControls"].Objects)
                {
                    if (!ace.Associations.ContainsKey("Identities"))
                    {
                        continue;
                    }
                    foreach (OMSObject identity in ace.Associations["Identities"].Objects)
                    {
                        AccessInfo info;
                        if (!access.TryGetValue(identity.ID, out info))
                        {
                            info = new AccessInfo(identity.Name, identity.Attributes["DisplayName"], identity.ClassName == "Person" ? "User" : "Group");
                            order.Add(identity.ID);
                        }
                        if (ace.Associations.ContainsKey("Permissions"))
                        {
                            foreach (OMSObject permission in ace.Associations["Permissions"].Objects)
                            {
                                string right = permission.Name == "Read" ? "R" : permission.Name == "WriteMetadata" ? "W" : null;
                                // Only granted Read and WriteMetadata add a letter, once each, and
                                // a Deny in a later entry does not remove a letter already
                                // granted. Example: one entry granting Read and a later one
                                // granting WriteMetadata to the same group give Access RW.
                                if (right != null && permission.Attributes["Type"] == "Grant" && !info.m_Access.Contains(right))
                                {
                                    info.m_Access += right;
                                }
                            }
                        }
                        // Writing back also adds the entry the first time the identity is seen.
                        access[identity.ID] = info;
                    }
                }
            }

            List<string> result = new List<string>();
            foreach (string id in order)
            {
                AccessInfo info = access[id];
                StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter xtw = new XmlTextWriter(sw);
                xtw.WriteStartElement(info.m_IdentityType);
                xtw.WriteElementString("Name", info.m_Name);
                xtw.WriteElementString("ID", id);
                xtw.WriteElementString("DisplayName", info.m_DisplayName);
                // Identities with no granted right get no Access element.
                if (info.m_Access.Length > 0)
                {
                    xtw.WriteElementString("Access", info.m_Access);
                }
                xtw.WriteEndElement();
                result.Add(sw.ToString());
            }
            return result;
        }

        /// <summary>
        /// The application actions of the software component parms[2] as Action XML, each with whether
        /// the connected user is authorized (Read) for it.
        /// </summary>
        private List<string> GetActions(string[] parms)
        {
            // SoftwareComponent objects are searched by the name in parms[2], escaped for XML, and
            // every matching component is walked.
            string search = String.Format(CultureInfo.InvariantCulture, "<XMLSelect search=\"*[@Name='{0}']\"/><Templates>{1}</Templates>",
                SecurityElement.Escape(parms[2]), c_ActionTemplates);
            List<string> result = new List<string>();
            foreach (OMSObject component in m_iOMSObject.GetObjects("SoftwareComponent", search))
            {
                if (!component.Associations.ContainsKey("SoftwareTrees"))
                {
                    continue;
                }
                foreach (OMSObject tree in component.Associations["SoftwareTrees"].Objects)
                {
                    // Only software trees named ApplicationActions are read; actions placed
                    // directly in such a tree get a null category.
                    if (tree.Name == "ApplicationActions")
                    {
                        AddActions(tree, null, component.Name, result);
                    }
                }
            }
            return result;
        }

        private void AddActions(OMSObject tree, string category, string softwareComponent, List<string> result)
        {
            if (tree.Associations.ContainsKey("Members"))
            {
                foreach (OMSObject action in tree.Associations["Members"].Objects)
                {
                    // ActionType is optional, and its element is left out when it is missing or
                    // empty; Desc and ActionIdentifier are read without a check.
                    string type = action.Attributes.ContainsKey("ActionType") ? action.Attributes["ActionType"] : null;
                    // Every listed action is also cached by ID in m_ActionInfo, and an action met
                    // twice keeps the last entry.
                    m_ActionInfo[action.ID] = new ActionInfo(action.Name, action.ID, softwareComponent, action.Attributes["Desc"], category);
                    StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
                    XmlTextWriter xtw = new XmlTextWriter(sw);
                    xtw.WriteStartElement("Action");
                    xtw.WriteElementString("Name", action.Name);
                    xtw.WriteElementString("ID", action.ID);
                    xtw.WriteElementString("Description", action.Attributes["Desc"]);
                    xtw.WriteElementString("ProgID", action.Attributes["ActionIdentifier"]);
                    if (!String.IsNullOrEmpty(type))
                    {
                        xtw.WriteElementString("Type", type);
                    }
                    // One read-access check per action, written as True or False.
                    xtw.WriteElementString("Authorized", CheckReadAccess("ApplicationAction", action.ID).ToString());
                    if (category != null)
                    {
                        xtw.WriteElementString("Category", category);
                    }
                    xtw.WriteEndElement();
                    result.Add(sw.ToString());
                }
            }
            if (tree.Associations.ContainsKey("SubTrees"))
            {
                foreach (OMSObject sub in tree.Associations["SubTrees"].Objects)
                {
                    // Sub trees recurse with their own category: the CategoryName property's
                    // default value when present, else the tree name. An action therefore gets the
                    // category of its innermost tree, not a path.
                    AddActions(sub, sub.Properties.ContainsKey("CategoryName") ? sub.Properties["CategoryName"].DefaultValue : sub.Name,
                        softwareComponent, result);
                }
            }
        }
    }
}
