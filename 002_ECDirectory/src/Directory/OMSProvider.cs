/*
 * Turns metadata objects (prompts, prompt groups, dashboards and indicators) into indented XML
 * fragments, and sets up a cache whose root-folder entry is filled from a software component's
 * folder trees. Each Build method first asks a VersionChecker whether the object's UsageVersion
 * grants access and returns null when it grants none. Otherwise it writes the fixed elements into
 * a string-backed writer and hands that same open writer to the Extract helpers, which append
 * child elements before the outer element is closed. A KeyNotFoundException is logged and the
 * object skipped with null, while any other exception is logged and rethrown. InitCache must run
 * before PopulateRootFolders, which adds to the "OMFolder" entry it creates.
 */
using System;
using System.Collections.Generic;
using Microsoft.Web.Services3;
using Microsoft.Web.Services3.Design;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using System.Globalization;
using System.Xml.Schema;
using log4net;

namespace GARRETRA.EC.Directory.Metadata
{
    // OMSProvider is a wrapper around either an Appserver or a library
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        /*
         * BuildPrompt creates the XML for a prompt
         */
        private static string BuildPrompt(OMSObject prompt)
        {
            // A KeyNotFoundException raised while reading attributes or associations is treated as
            // unexpected metadata and skips this prompt; every other exception reaches the caller.
            try
            {
                OMSDictionary<string, string> attributes = prompt.Attributes;
                // Access is decided from the name, the type label "Prompt", the ID and the
                // UsageVersion attribute; the result drives both the early return and the ReadOnly
                // element.
                VersionChecker versionChecker = new VersionChecker(prompt.Name, "Prompt", prompt.ID, (string)attributes["UsageVersion"]);
                // No access gives the same null result as the skip path, so a caller cannot tell a
                // hidden prompt from a malformed one.
                if (versionChecker.AccessAllowed == VersionChecker.eAccess.None)
                    return null;
                // The StringWriter is the buffer behind the XmlTextWriter, and its text is what
                // gets returned; invariant culture keeps any culture-sensitive formatting by the
                // writer stable.
                var writer = new StringWriter(CultureInfo.InvariantCulture);
                var xml = new XmlTextWriter(writer);
                xml.Formatting = Formatting.Indented;
                xml.WriteStartElement("Prompt");
                xml.WriteElementString("Name", attributes["Name"]);
                xml.WriteElementString("Description", attributes["Desc"]);
                xml.WriteElementString("ID", attributes["Id"]);
                // bool.ToString yields "True" only when access is exactly Read; any other level
                // that got past the None check yields "False".
                xml.WriteElementString("ReadOnly", (versionChecker.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xml.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xml.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                // Keywords must be written while the Prompt element is still open, so they become
                // its children; moving this after WriteEndElement would put them outside it.
                ExtractKeywords(prompt, ref xml);

                xml.WriteEndElement(); // </Prompt>
                return writer.ToString();
            }
            catch (KeyNotFoundException e)
            {
                // Checking IsErrorEnabled first avoids building the message and serializing the
                // whole object with ToXML when error logging is off.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Prompt Name = {0}, ID = {1}. Unexpected metadata in BuildPrompt\r\nObject XML:\r\n{2}",
                        prompt.Name, prompt.ID, prompt.ToXML()), e);
                }
                // Returning null tells the caller to leave this prompt out rather than stopping
                // the whole listing.
                return null;
            }
            catch (Exception ex)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Prompt Name = {0}, ID = {1}. Exception in BuildPrompt\r\nObject XML:\r\n{2}",
                        prompt.Name, prompt.ID, prompt.ToXML()), ex);
                }
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }
        /*
         * BuildPromptGroup creates the XML for a promptgroup
         */
        private static string BuildPromptGroup(OMSObject promptgroup)
        {
            // Same flow as BuildPrompt: a missing key skips the group with null, and any other
            // exception is logged and rethrown.
            try
            {
                OMSDictionary<string, string> attributes = promptgroup.Attributes;
                // The type label passed here is "PromptGroup", so access is checked against that
                // type rather than Prompt.
                VersionChecker versionChecker = new VersionChecker(promptgroup.Name, "PromptGroup", promptgroup.ID, (string)attributes["UsageVersion"]);
                // No access yields null, just like the skip path below.
                if (versionChecker.AccessAllowed == VersionChecker.eAccess.None)
                    return null;
                // Output comes from the StringWriter once the PromptGroup element is closed.
                var writer = new StringWriter(CultureInfo.InvariantCulture);
                var xml = new XmlTextWriter(writer);
                xml.Formatting = Formatting.Indented;
                xml.WriteStartElement("PromptGroup");
                xml.WriteElementString("Name", attributes["Name"]);
                xml.WriteElementString("Description", attributes["Desc"]);
                xml.WriteElementString("ID", attributes["Id"]);
                // "True" only for Read access; other allowed levels give "False".
                xml.WriteElementString("ReadOnly", (versionChecker.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xml.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xml.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                // Keywords are written inside the still-open PromptGroup element.
                ExtractKeywords(promptgroup, ref xml);

                xml.WriteEndElement(); // </PromptGroup>
                return writer.ToString();
            }
            catch (KeyNotFoundException e)
            {
                // The log check keeps ToXML from running when error output is disabled.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping PromptGroup Name = {0}, ID = {1}. Unexpected metadata in BuildPromptGroup\r\nObject XML:\r\n{2}",
                        promptgroup.Name, promptgroup.ID, promptgroup.ToXML()), e);
                }
                // Null means the group is skipped, not that the listing failed.
                return null;
            }
            catch (Exception ex)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing PromptGroup Name = {0}, ID = {1}. Exception in BuildPromptGroup\r\nObject XML:\r\n{2}",
                        promptgroup.Name, promptgroup.ID, promptgroup.ToXML()), ex);
                }
                // Rethrow with the original stack trace.
                throw;
            }
        }
        /*
         * BuildDashboard creates the XML for a dashboard
         */
        private static string BuildDashboard(OMSObject dashboard)
        {
            // Missing keys skip the dashboard; other errors are logged and rethrown.
            try
            {
                OMSDictionary<string, string> attributes = dashboard.Attributes;
                // Access check under the type label "Dashboard".
                VersionChecker versionChecker = new VersionChecker(dashboard.Name, "Dashboard", dashboard.ID, (string)attributes["UsageVersion"]);
                // Null for no access, matching the skip result.
                if (versionChecker.AccessAllowed == VersionChecker.eAccess.None)
                    return null;
                // Writer and buffer as in the other Build methods; the buffer's text is returned
                // after the end element.
                var writer = new StringWriter(CultureInfo.InvariantCulture);
                var xml = new XmlTextWriter(writer);
                xml.Formatting = Formatting.Indented;
                xml.WriteStartElement("Dashboard");
                xml.WriteElementString("Name", attributes["Name"]);
                xml.WriteElementString("Description", attributes["Desc"]);
                xml.WriteElementString("ID", attributes["Id"]);
                // Read access alone marks the dashboard read-only.
                xml.WriteElementString("ReadOnly", (versionChecker.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xml.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xml.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                // The backslash-separated path walks Properties, then the named property, then its
                // DefaultValue; each optional element is written only when that value is neither
                // null nor empty, so absent properties leave no element behind.
                string HasPrompts = dashboard.GetAttributeFromPath("Properties\\hasPrompts\\DefaultValue");
                if (!string.IsNullOrEmpty(HasPrompts)) { xml.WriteElementString("HasPrompts", HasPrompts); }
                string Width = dashboard.GetAttributeFromPath("Properties\\width\\DefaultValue");
                if (!string.IsNullOrEmpty(Width)) { xml.WriteElementString("Width", Width); }
                string Height = dashboard.GetAttributeFromPath("Properties\\height\\DefaultValue");
                if (!string.IsNullOrEmpty(Height)) { xml.WriteElementString("Height", Height); }
                // Runtimes is specific to dashboards; indicators write DisplayType in this
                // position instead.
                string Runtimes = dashboard.GetAttributeFromPath("Properties\\runtimes\\DefaultValue");
                if (!string.IsNullOrEmpty(Runtimes)) { xml.WriteElementString("Runtimes", Runtimes); }
                // Responsible parties come before keywords, which fixes their order inside the
                // Dashboard element; both must run before it is closed.
                ExtractResponsibleParties(dashboard, ref xml);
                ExtractKeywords(dashboard, ref xml);

                xml.WriteEndElement(); // </Dashboard>
                return writer.ToString();
            }
            catch (KeyNotFoundException e)
            {
                // A dashboard with missing metadata is logged and dropped with null.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Dashboard Name = {0}, ID = {1}. Unexpected metadata in BuildDashboard\r\nObject XML:\r\n{2}",
                        dashboard.Name, dashboard.ID, dashboard.ToXML()), e);
                }
                return null;
            }
            catch (Exception ex)
            {
                // Other failures are logged only when error logging is on, then rethrown.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Dashboard Name = {0}, ID = {1}. Exception in BuildDashboard\r\nObject XML:\r\n{2}",
                        dashboard.Name, dashboard.ID, dashboard.ToXML()), ex);
                }
                throw;
            }
        }
        /*
         * BuildIndicator creates the XML for an indicator
         */
        private static string BuildIndicator(OMSObject indicator)
        {
            // Same error policy as the other Build methods: skip on a missing key, rethrow
            // everything else.
            try
            {
                OMSDictionary<string, string> attributes = indicator.Attributes;
                // Access check under the type label "Indicator".
                VersionChecker versionChecker = new VersionChecker(indicator.Name, "Indicator", indicator.ID, (string)attributes["UsageVersion"]);
                // Null when access is None.
                if (versionChecker.AccessAllowed == VersionChecker.eAccess.None)
                    return null;
                // The StringWriter's text becomes the return value.
                var writer = new StringWriter(CultureInfo.InvariantCulture);
                var xml = new XmlTextWriter(writer);
                xml.Formatting = Formatting.Indented;
                xml.WriteStartElement("Indicator");
                xml.WriteElementString("Name", attributes["Name"]);
                xml.WriteElementString("Description", attributes["Desc"]);
                xml.WriteElementString("ID", attributes["Id"]);
                // "True" only for Read access.
                xml.WriteElementString("ReadOnly", (versionChecker.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xml.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xml.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                // Each optional property is read from Properties\name\DefaultValue and written
                // only when it is non-empty; for example, an empty width value emits no Width
                // element.
                string HasPrompts = indicator.GetAttributeFromPath("Properties\\hasPrompts\\DefaultValue");
                if (!string.IsNullOrEmpty(HasPrompts)) { xml.WriteElementString("HasPrompts", HasPrompts); }
                string Width = indicator.GetAttributeFromPath("Properties\\width\\DefaultValue");
                if (!string.IsNullOrEmpty(Width)) { xml.WriteElementString("Width", Width); }
                string Height = indicator.GetAttributeFromPath("Properties\\height\\DefaultValue");
                if (!string.IsNullOrEmpty(Height)) { xml.WriteElementString("Height", Height); }
                // DisplayType takes the place that Runtimes has for dashboards.
                string DisplayType = indicator.GetAttributeFromPath("Properties\\displayType\\DefaultValue");
                if (!string.IsNullOrEmpty(DisplayType)) { xml.WriteElementString("DisplayType", DisplayType); }
                // Parties first, then keywords, both inside the open Indicator element.
                ExtractResponsibleParties(indicator, ref xml);
                ExtractKeywords(indicator, ref xml);

                xml.WriteEndElement(); // </Indicator>
                return writer.ToString();
            }
            catch (KeyNotFoundException e)
            {
                // Missing metadata skips the indicator with null after logging.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Indicator Name = {0}, ID = {1}. Unexpected metadata in BuildIndicator\r\nObject XML:\r\n{2}",
                        indicator.Name, indicator.ID, indicator.ToXML()), e);
                }
                return null;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged and rethrown unchanged.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Indicator Name = {0}, ID = {1}. Exception in BuildIndicator\r\nObject XML:\r\n{2}",
                        indicator.Name, indicator.ID, indicator.ToXML()), ex);
                }
                throw;
            }
        }

        // Extract responsible parties
        private static void ExtractResponsibleParties(OMSObject omsObject, ref XmlTextWriter xml)
        {
            // The wrapper element is written only when the association exists and holds at least
            // one party; because parties without persons are skipped inside, an empty
            // ResponsibleParties element can still result.
            if (omsObject.Associations.ContainsKey("ResponsibleParties")
                && omsObject.Associations["ResponsibleParties"].Objects.Count > 0)
            {
                xml.WriteStartElement("ResponsibleParties");

                foreach (var rp in omsObject.Associations["ResponsibleParties"].Objects)
                {
                    // Role is read before the person check, so a party missing its Role key throws
                    // KeyNotFoundException even if it would have been skipped, and the caller then
                    // drops the whole object.
                    string role = rp.Attributes["Role"];

                    if (rp.Associations.ContainsKey("Persons")
                        && rp.Associations["Persons"].Objects.Count > 0)
                    {
                        // Only the first associated person is written; any further persons of the
                        // same party are ignored.
                        OMSObject person = rp.Associations["Persons"].Objects[0];

                        xml.WriteStartElement("ResponsibleParty");
                        xml.WriteAttributeString("Name", person.Name);
                        // DisplayName falls back to the person's Name when it is null, empty or
                        // whitespace only.
                        xml.WriteAttributeString("DisplayName", string.IsNullOrWhiteSpace(person.Attributes["DisplayName"]) ? person.Name : person.Attributes["DisplayName"]);

                        xml.WriteAttributeString("Role", role);
                        xml.WriteEndElement();
                    }

                }
                // Closes ResponsibleParties; it pairs with the start element written only inside
                // the guard above.
                xml.WriteEndElement();
            }
        }

        // Write the metadata keywords as a "Keywords" element
        // holding one key0, key1, ... element per keyword
        private static void ExtractKeywords(OMSObject omsObject, ref XmlTextWriter xml)
        {

            // Unlike responsible parties, the Keywords element is written whenever the association
            // exists, so an empty association still produces an empty Keywords element.
            if (omsObject.Associations.ContainsKey("Keywords"))
            {
                xml.WriteStartElement("Keywords");

                OMSAssociation keywordAssoc = omsObject.Associations["Keywords"];

                // Elements are named by position rather than by keyword, so the same keyword can
                // appear under several indexes and their order follows the association's order.
                for (int i = 0; i < keywordAssoc.Objects.Count; i++)
                {
                    OMSObject keywordObj = keywordAssoc.Objects[i];
                    // The index is formatted invariantly and spliced into the name; for example,
                    // three keywords give key0, key1 and key2, each holding the keyword's Name.
                    xml.WriteElementString(string.Format(CultureInfo.CurrentCulture.NumberFormat, "key{0}",
                        i.ToString(CultureInfo.InvariantCulture)), keywordObj.Name);
                    
                }
                
                // Closes Keywords; it pairs with the start element inside the guard.
                xml.WriteEndElement();
            }
        }

        private void InitCache()
        {
            // The outer map is keyed by object type and the inner map by a cache key, with a list
            // of strings as the value; both compare keys case-insensitively under the current
            // culture, so "omfolder" finds "OMFolder". Calling this again replaces and so discards
            // the whole cache.
            m_Cache = new Dictionary<string, Dictionary<string, List<string>>>(StringComparer.CurrentCultureIgnoreCase);
            // Each type's inner map is created up front so that later indexing such as
            // m_Cache["OMFolder"] finds an entry instead of throwing.
            m_Cache["OMFolder"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["OMCube"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["OMDataset"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["OMFile"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["OMLibrary"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["StoredProcess"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["InformationMap"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["EGProject"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["SGAWorkspace"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["AMOExcelDocument"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["AMOWordDocument"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["AMOPPDocument"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["Report"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["Dashboard"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["Indicator"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["Prompt"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["PromptGroup"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["StMReport"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
            m_Cache["BIReport"] = new Dictionary<string, List<string>>(StringComparer.CurrentCultureIgnoreCase);
        }

        private void PopulateRootFolders()
        {
            // Collects the XML strings for each root folder that is built, and later the user
            // folder.
            List<string> folders = new List<string>();

            // Passed as the template argument to GetObject; the elements it lists match the
            // attributes and associations read later, such as PublicType, Name and SoftwareTrees.
            const string SOFTWARECOMPONENT_TEMPLATE = "<Templates>" +
                "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "\t<SoftwareTrees/>" +
                "\t<Properties/>" +
                "\t<PropertyGroups/>   " + // We need this, but there isn't an empty element
                "<PropertySets/>" +
                "\t<DeployedComponents/>" +
                "</SoftwareComponent>" +
                "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                "\t<ParentTree/>" +
                "\t<Documents/>" +
                "\t<Keywords/>" +
                "</Tree>" +
                "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                " <Notes/>" +
                " <Keywords/>" +
                " <ExternalIdentities/>" +
                "</Document>" +
                "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
                "<ServerContext Name=\"\"/>" +
                "<ServerComponent Name=\"\"/>" +
                "<LogicalServer Name=\"\">" +
                "<UsedByComponents/>" +
                "</LogicalServer>" +
                "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "\t<DeployedComponents/>" +
                "</GARRETRALibrary>" +
                "<ClassifierMap Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" UsageVersion=\"\" IsHidden=\"\" PublicType=\"\">" +
                "\t<TransformationSources/>" +
                "\t<ComputeLocations/>" +
                "\t<Extensions/>" +
                "\t<ClassifierTargets/>" +
                "\t<Trees/>" +
                "\t<Keywords/>" +
                " <Notes/>" +
                " <Prompts/>" +
                " <ResponsibleParties/>" +
                "</ClassifierMap>" +
                "<TextStore Name=\"\" StoredText=\"\"/>" +
                "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "\t<TransformationSources/>" +
                "   <ResponsibleParties/>" +
                "\t<Trees/>" +
                "\t<Keywords/>" +
                "\t<Properties/>" +
                "\t<ExternalIdentities/>" +
                "</Transformation>" +
                "\t<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                "<Keyword Name=\"\"/>" +
                "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">" +
                "  <Trees/>" +
                "</Report>" +
                "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "\t<TablePackage/>" +
                "\t<Keywords/>" +
                " <Trees/>" +
                "</PhysicalTable>" +
                    "<DatabaseSchema Name=\"\" SchemaName=\"\">" +
                    "  <UsedByPackages/>" +
                    "</DatabaseSchema>" +
                "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "\t<AssociatedOLAPSchema/>" +
                "   <Dimensions/>" +
                "\t<Keywords/>" +
                " <Trees/>" +
                "</Cube>" +
                "<Dimension Name=\"\" DimensionType=\"\">" +
                "   <Levels/>" +
                "</Dimension>" +
                "<SharedDimension Name=\"\" DimensionType=\"\">" +
                "   <Levels/>" +
                "</SharedDimension>" +
                "<Level Name=\"\" LevelType=\"\" />" +
                "<OLAPSchema Name=\"\" PublicType=\"\">" +
                "\t<DeployedComponents/>" +
                "</OLAPSchema>" +
                "<DatabaseSchema Name=\"\" SchemaName=\"\">" +
                "  <DeployedComponents/>" +
                "  <UsedByPackages/>" +
                "</DatabaseSchema>" +
                "<ServerComponent Name=\"\">" +
                "  <SourceConnections/>" +
                "</ServerComponent>" +
                "<GARRETRAClientConnection Name=\"\">" +
                "  <Libraries/>" +
                "</GARRETRAClientConnection>" +
                "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<ResponsibleParty Name=\"\" Role=\"\">" +
                "  <Persons Name=\"\"/>" +
                "</ResponsibleParty>" +
                "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<Person Name=\"\" DisplayName=\"\"/>" +
                "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                " <Notes/>" +
                " <Keywords/>" +
                " <ExternalIdentities/>" +
                "</Document>" +
                "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                "<PrimaryType PublicType=\"\"/>" +
                "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                " <Notes/>" +
                " <Keywords/>" +
                " <ExternalIdentities/>" +
                "</Document>" +
                "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                "<PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<PropertyGroup Name=\"\">" +
                "\t<Properties/>" +
                "</PropertyGroup>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent>" +
                "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>" +
                "\t<Properties/>" +
                "</TCPIPConnection>" +
                "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "</Templates>";

            // Passed to GetObject as the expansion argument, alongside the template.
            const string EXPAND = "<Subtrees/>";

            // The software component is looked up by m_BIPServiceID; its SoftwareTrees association
            // supplies the candidate root folders.
            OMSObject omsSoftwareComponent = m_iOMSObject.GetObject("SoftwareComponent", m_BIPServiceID, EXPAND, SOFTWARECOMPONENT_TEMPLATE);

            // A missing SoftwareTrees key is outside the per-folder try, so it propagates out of
            // this method instead of being logged.
            foreach (OMSObject omsFolder in omsSoftwareComponent.Associations["SoftwareTrees"].Objects)
            {
                // The per-folder try means one failing folder is logged and skipped while the loop
                // carries on with the rest.
                try
                {
                    // Only trees whose PublicType is exactly "Folder" are built; any other tree is
                    // passed over silently.
                    if (omsFolder.Attributes["PublicType"] == "Folder")
                    {
                        // A null result from BuildFolder means the folder is left out of the list.
                        string foldertype = BuildFolder(omsFolder, true, false);
                        if (foldertype != null)
                            folders.Add(foldertype);
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged with the folder's name, public type, class name, ID
                    // and the exception message.
                    LogMetadataError(omsFolder.Name, omsFolder.Attributes["PublicType"], omsFolder.ClassName, omsFolder.ID, ex.Message);
                }
            }

            // The user folder comes after every root folder in the list and is added only when
            // GetUserFolder returns non-null.
            string myFolder = GetUserFolder("My Folder");
            if (myFolder != null) folders.Add(myFolder);
            // Dictionary.Add throws if "/" is already present, so running this twice without a
            // fresh InitCache fails; InitCache must also have run first, or m_Cache or its
            // "OMFolder" entry would be missing.
            m_Cache["OMFolder"].Add("/", folders);
        }
    }
}
