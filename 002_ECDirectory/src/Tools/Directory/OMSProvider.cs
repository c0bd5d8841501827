/*
 * Turns single metadata objects read through OMSObject into standalone, indented XML fragments
 * with one root element per object. The object kinds are folders, stored processes, projects,
 * documents, three kinds of report, information maps, datasets, OLAP cubes and libraries. Every
 * builder reads the attribute map and builds a VersionChecker from the object's UsageVersion,
 * returning null when it grants no access; otherwise it writes common and type-specific child
 * elements into a private StringWriter and returns its text. A KeyNotFoundException is logged with
 * the object's XML and becomes a null result, while any other exception is logged and rethrown.
 * ExtractResponsibleParties and ExtractKeywords receive the same writer by ref, so whatever they
 * write nests inside the element being built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Provide support for GARRETRA 9.2 or greater metadata via OMSA.
    /// </summary>
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        #region Private helper methods

        /// <summary>
        /// Build a single folder item.
        /// </summary>
        /// <param name="tree">The folder object from the OMS</param>
        /// <param name="fRoot">Is this a root object?  True/False</param>
        /// <param name="fPersonal">Is this the personal root folder? True/False flag</param>
        /// <returns>XML string of the nested folder(s), reports, information maps, etc</returns>
        private string BuildFolder(OMSObject tree, bool fRoot, bool fPersonal)
        {
            // Returns null in two cases: the checker reports no access, or a lookup raises
            // KeyNotFoundException. Otherwise it returns a string holding one OMFolder element.
            // Unlike the other builders, Name and ID come from the object's own Name and ID
            // properties rather than the attribute map. UsageVersion, Desc, MetadataCreated,
            // MetadataUpdated and TreeType are still read from the map with the indexer.
            try
            {
                var attributes = tree.Attributes;

                // The checker gets the class name "OMFolder" and the UsageVersion attribute. Only
                // its AccessAllowed value is used here: None skips the folder, and Read makes a
                // Normal folder read-only.
                var check = new VersionChecker(tree.Name, "OMFolder", tree.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                // Each call writes into its own StringWriter, so the returned text holds just this
                // folder. No XML declaration is produced because WriteStartDocument is never
                // called. The invariant culture keeps the writer's formatting independent of the
                // current thread culture.
                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Folder Level
                xw.WriteStartElement("OMFolder");
                xw.WriteElementString("Name", tree.Name);
                xw.WriteElementString("ID", tree.ID);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // RootPath appears only for root folders. GetPath is called with true here, the
                // same flag used for every path written by these builders.
                if (fRoot)
                {
                    xw.WriteElementString("RootPath", GetPath(tree, true));
                }

                string type;
                string readOnly;
                // The checks run in priority order. A TreeType of System wins even when fPersonal
                // is set, then the personal flag applies, and only an ordinary folder takes its
                // ReadOnly value from the checker. System and Personal folders get the literal
                // "true", while the Normal branch uses bool.ToString and so writes "True" or
                // "False".
                if (attributes["TreeType"] == "System")
                {
                    type = "System";
                    readOnly = "true";
                }
                else if (fPersonal)
                {
                    type = "Personal";
                    readOnly = "true";
                }
                else
                {
                    type = "Normal";
                    readOnly = (check.AccessAllowed == VersionChecker.eAccess.Read).ToString();
                }

                xw.WriteElementString("Type", type);
                xw.WriteElementString("ReadOnly", readOnly);

                // Folder level attributes
                // ResponsibleParties
                ExtractResponsibleParties(tree, ref xw);

                // Keywords
                ExtractKeywords(tree, ref xw);

                // OMFolder is closed only after the ResponsibleParties and Keywords helpers have
                // used the shared writer, so their output lands inside it rather than after it.
                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                // The IsErrorEnabled guard skips formatting the message and serialising the whole
                // object with ToXML when error logging is off. A KeyNotFoundException is treated
                // as unexpected metadata, and the folder is dropped by returning null instead of
                // propagating.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Folder Name = {0}, ID = {1}, fRoot = {2}, fPersonal = {3}. Unexpected metadata in BuildFolder\r\nObject XML:\r\n{4}",
                        tree.Name, tree.ID, fRoot.ToString(CultureInfo.InvariantCulture), fPersonal.ToString(CultureInfo.InvariantCulture), tree.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                // Any other failure is logged with the same context and rethrown with a bare
                // throw, which keeps the original stack trace.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Folder Name = {0}, ID = {1}, fRoot = {2}, fPersonal = {3}. Exception in BuildFolder\r\nObject XML:\r\n{4}", 
                        tree.Name, tree.ID, fRoot.ToString(CultureInfo.InvariantCulture), fPersonal.ToString(CultureInfo.InvariantCulture), tree.ToXML()), e);
                }
                
                throw;
            }
        }

        /// <summary>
        /// Build a single stored process object.
        /// </summary>
        /// <param name="sp">StoredProcess OMS object</param>
        /// <returns>XML string of the stored process.</returns>
        private static string BuildSP(OMSObject sp)
        {
            // Follows the same contract as BuildFolder: null for no access or a missing attribute,
            // and a rethrow for anything else. The root element is StoredProcess, and Name and ID
            // come from the map's Name and Id entries. The method is static and uses only the
            // static logger.
            try
            {
                var attributes = sp.Attributes;

                var check = new VersionChecker(sp.Name, "StoredProcess", sp.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Stored Process level
                xw.WriteStartElement("StoredProcess");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("ID", attributes["Id"]);
                // ReadOnly is the text of a bool: "True" when the checker grants Read access and
                // "False" otherwise.
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // Server
                string server = sp.GetAttributeFromPath("ComputeLocations\\*\\UsedByComponents\\class=ServerContext\\Name");
                // The server name is first read through the longer ComputeLocations path with the
                // UsedByComponents step. If that yields null or an empty string, the shorter
                // ComputeLocations path is tried, and whatever it returns is written as is.
                if (string.IsNullOrEmpty(server))
                {
                    server = sp.GetAttributeFromPath("ComputeLocations\\class=ServerContext\\Name");
                }

                // After Server, Version joins the checker's MajorVersion and MinorVersion with a
                // dot in the invariant culture, so a checker reporting 1 and 3 gives "1.3".
                xw.WriteElementString("Server", server);

                // Version
                xw.WriteElementString("Version", string.Format(CultureInfo.InvariantCulture, "{0}.{1}", check.MajorVersion, check.MinorVersion));

                // HasPrompts
                if (sp.Associations.ContainsKey("Prompts") && sp.Associations["Prompts"].Objects.Count > 0)
                {
                    // The element is written only when a Prompts association exists and holds at
                    // least one object. There is no False form, so an absent element means no
                    // prompts.
                    xw.WriteElementString("HasPrompts", "True");
                }

                // Read the XML for deciding if it streams and it is a package
                if (sp.Associations.ContainsKey("Notes"))
                {
                    // Every note whose TextRole is StoredProcessConfiguration is parsed. If more
                    // than one matches, each one that has a ResultCapabilities node adds its own
                    // Streaming and Package pair.
                    foreach (var note in sp.Associations["Notes"].Objects)
                    {
                        // TextRole and StoredText are read with the indexer, so a note lacking
                        // either sends the whole stored process to the KeyNotFoundException path,
                        // not just that note.
                        if (note.Attributes["TextRole"] == "StoredProcessConfiguration")
                        {
                            var storedText = note.Attributes["StoredText"];

                            var spXml = new XmlDocument();
                            // Clearing XmlResolver stops LoadXml from resolving external
                            // references, such as a DTD, while parsing the stored text. Malformed
                            // text throws XmlException, which reaches the general catch and is
                            // rethrown.
                            spXml.XmlResolver = null;
                            spXml.LoadXml(storedText);
                            // Passthrough of Streaming and Package config info
                            var resultcapsNode = spXml.SelectSingleNode("StoredProcess/ResultCapabilities");
                            // The query runs from the document node, so it matches only a root
                            // element named StoredProcess with a ResultCapabilities child.
                            // XmlAttributeCollection returns null for a missing attribute, so both
                            // Streaming and Package must be present. Otherwise reading Value
                            // throws, and the error is logged and rethrown rather than skipped.
                            if (resultcapsNode != null)
                            {
                                xw.WriteElementString("Streaming", resultcapsNode.Attributes["Streaming"].Value);
                                xw.WriteElementString("Package", resultcapsNode.Attributes["Package"].Value);
                            }
                        }
                    }
                }

                // Stored Process level attribute
                // ResponsibleParties
                ExtractResponsibleParties(sp, ref xw);

                // Keywords
                ExtractKeywords(sp, ref xw);

                // ResponsibleParties and Keywords are written by the shared helpers before
                // StoredProcess is closed, so they end up as its last children.
                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping StoredProcess Name = {0}, ID = {1}. Unexpected metadata in BuildSP\r\nObject XML:\r\n{2}", sp.Name, sp.ID, sp.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing StoredProcess Name = {0}, ID = {1}. Exception in BuildSP\r\nObject XML:\r\n{2}", sp.Name, sp.ID, sp.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build a single Project object.
        /// </summary>
        /// <param name="project">Project OMS object</param>
        /// <param name="className">Element name and class name of the project</param>
        /// <returns>XML string of a single Project.</returns>
        private string BuildProject(OMSObject project, string className)
        {
            // This is an instance method like BuildFolder. className serves as both the checker's
            // class name and the root element name, so the caller chooses the element written. It
            // calls only the Keywords helper. A Sources element lists the project's transformation
            // sources, one child per source, chosen by PublicType.
            try
            {
                var attributes = project.Attributes;

                // UsageVersion, Name, Id, Desc and the two date attributes are all read with the
                // indexer here or just below. A project missing any of them is skipped as a whole.
                var check = new VersionChecker(project.Name, className, project.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };

                // Project level
                s_Logger.DebugFormat("Building project named {0}, ID = {1}", attributes["Name"], attributes["Id"]);

                // The root element takes its name from className, the same string passed to the
                // VersionChecker above.
                xw.WriteStartElement(className);
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                
                // Project attributes
                if (project.Associations.ContainsKey("TransformationSources"))
                {
                    // Sources is opened whenever the TransformationSources association exists. If
                    // every source is skipped, an empty Sources element is still written.
                    xw.WriteStartElement("Sources");

                    var plAssoc = project.Associations["TransformationSources"];

                    foreach (var tSource in plAssoc.Objects)
                    {
                        // PublicType is checked with ContainsKey first, so a source lacking it is
                        // skipped with a warning instead of reaching the catch that would drop the
                        // entire project.
                        if (!tSource.Attributes.ContainsKey("PublicType"))
                        {
                            s_Logger.WarnFormat("Skipping TransformationSource. PublicType attribute not found for TransformSource with ID = {0}, in project named {1}", attributes["Id"], attributes["Name"]);
                            continue;
                        }
                        
                        string sType;
                        // Each PublicType maps to one child element. Table becomes a Dataset text
                        // built from server, library and table name. Cube, StoredProcess,
                        // InformationMap.Relational and Report are written as OMCube,
                        // StoredProcess, InformationMap and Report elements holding
                        // GetPath(source, true). Any other type is logged and skipped.
                        switch (sType = tSource.Attributes["PublicType"])
                        {
                            case "Table":
                                // TablePackage is DatabaseSchema or a GARRETRALibrary. For this we need the server back reference
                                var table = tSource.Associations["TablePackage"].Objects[0];
                                // For a Table source, the first TablePackage object decides where
                                // the server comes from. A DatabaseSchema is followed to the first
                                // package in UsedByPackages and that package's DeployedComponents,
                                // while a GARRETRALibrary supplies its own DeployedComponents and
                                // name. Any other class leaves servAssoc null.
                                OMSAssociation servAssoc = null;
                                string libName = string.Empty;

                                switch (table.ClassName)
                                {
                                    case "DatabaseSchema":
                                        // Find the library object that uses this DatabaseSchema
                                        var libObj = table.Associations["UsedByPackages"].Objects[0];
                                        // The server association and library name come from the
                                        // library that uses the schema, not from the schema object
                                        // itself.
                                        servAssoc = libObj.Associations["DeployedComponents"];
                                        libName = libObj.Name;
                                        break;
                                    case "GARRETRALibrary":
                                        servAssoc = table.Associations["DeployedComponents"];
                                        libName = table.Name;
                                        break;
                                }

                                if (servAssoc != null)
                                {
                                    // Only the first deployed server is used. The Dataset text
                                    // joins server, library and table with slashes: server SrvA,
                                    // library Sales and table ORDERS give "SrvA/Sales/ORDERS".
                                    var serv = servAssoc.Objects[0];
                                    string dsName = string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", serv.Name, libName, tSource.Attributes["GARRETRATableName"]);
                                    xw.WriteElementString("Dataset", dsName);
                                }
                                else
                                {
                                    // A Table source whose package is neither a DatabaseSchema nor
                                    // a GARRETRALibrary writes no Dataset element and only logs
                                    // this warning.
                                    s_Logger.WarnFormat("Skipping TransformationSource for project ID {0}. No server found for datasource ID = {1}", attributes["Id"], tSource.Attributes["Id"]);
                                }

                                break;
                            case "Cube":
                                // For these kinds only the source's path from GetPath is recorded,
                                // so no attribute beyond PublicType is read from the source.
                                xw.WriteElementString("OMCube", GetPath(tSource, true));
                                break;
                            case "StoredProcess":
                                xw.WriteElementString("StoredProcess", GetPath(tSource, true));
                                break;
                            case "InformationMap.Relational":
                                xw.WriteElementString("InformationMap", GetPath(tSource, true));
                                break;
                            case "Report":
                                xw.WriteElementString("Report", GetPath(tSource, true));
                                break;
                            default:
                                s_Logger.WarnFormat("Skipping TransformationSource for project ID {0}. Unexpected PublicType {1}", attributes["Id"], tSource.Attributes["PublicType"]);
                                break;
                        }
                    }

                    // Sources is closed before the Keywords helper runs, so keywords become
                    // siblings of Sources rather than children of it.
                    xw.WriteEndElement();
                }
                
                // ResponsibleParties
                // skipped as this element is not avail at the garretraDIPkgBase level

                // Keywords
                ExtractKeywords(project, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Project Name = {0}, ID = {1}, ClassName = {2}. Unexpected metadata in BuildProject\r\nObject XML:\r\n{3}", 
                        project.Name, project.ID, className, project.ToXML()), knf);
                }

                return null;
            }
            catch (Exception ex)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Project Name = {0}, ID = {1}, ClassName = {2}. Exception in BuildProject\r\nObject XML:\r\n{3}", 
                        project.Name, project.ID, className, project.ToXML()), ex);
                }

                throw;
            }
        }

        /// <summary>
        /// Build a single Document object.
        /// </summary>
        /// <param name="file">Document OMS object</param>
        /// <returns>XML string of a single Document.</returns>
        private static string BuildFile(OMSObject file)
        {
            // Writes a File element for a Document object with the common fields plus the
            // ResponsibleParties and Keywords helpers. It returns null for no access or a missing
            // attribute and rethrows any other failure after logging.
            try
            {
                var attributes = file.Attributes;

                var check = new VersionChecker(file.Name, "Document", file.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Document level
                xw.WriteStartElement("File");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // File level attributes
                // ResponsibleParties
                ExtractResponsibleParties(file, ref xw);

                // Keywords
                ExtractKeywords(file, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping File Name = {0}, ID = {1}. Unexpected metadata in BuildFile\r\nObject XML:\r\n{2}", file.Name, file.ID, file.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing File Name = {0}, ID = {1}. Exception in BuildFile\r\nObject XML:\r\n{2}", file.Name, file.ID, file.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build an output string representation of a Report object.
        /// </summary>
        /// <param name="report">Report OMS object</param>
        /// <returns>XML string of a single legacy report object.</returns>
        private static string BuildReport(OMSObject report)
        {
            // Writes a Report element. Description comes after the date fields here, whereas the
            // folder, stored process and file builders write it earlier, so the child order
            // differs between types. GUID is added only when the ExternalIdentities lookup yields
            // a non-empty value.
            try
            {
                var attributes = report.Attributes;

                var check = new VersionChecker(report.Name, "Report", report.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Legacy report level
                xw.WriteStartElement("Report");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                
                // Legacy report attributes
                // Description
                xw.WriteElementString("Description", attributes["Desc"]);

                // The lookup runs twice with the same path: once to test for null or empty, and
                // once to supply the value written.
                if (!string.IsNullOrEmpty(report.GetAttributeFromPath("ExternalIdentities\\*\\Identifier")))
                {
                    xw.WriteElementString("GUID", report.GetAttributeFromPath("ExternalIdentities\\*\\Identifier"));
                }

                // ResponsibleParties
                ExtractResponsibleParties(report, ref xw);

                // Keywords
                ExtractKeywords(report, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Report Name = {0}, ID = {1}. Unexpected metadata in BuildReport\r\nObject XML:\r\n{2}", report.Name, report.ID, report.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Report Name = {0}, ID = {1}. Exception in BuildReport\r\nObject XML:\r\n{2}", report.Name, report.ID, report.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build an output string representation of a Stored Process Report object.
        /// </summary>
        /// <param name="report">StpReport OMS object</param>
        /// <returns>XML string of a single STP report object.</returns>
        private static string BuildStMReport(OMSObject report)
        {
            // Writes an StMReport element. Besides the common fields it reads a URI attribute and
            // adds URIType only when present. It calls neither the ResponsibleParties nor the
            // Keywords helper.
            try
            {
                var attributes = report.Attributes;

                var check = new VersionChecker(report.Name, "StMReport", report.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // STP report level
                xw.WriteStartElement("StMReport");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                // URI is read without a ContainsKey check, so a report lacking it takes the
                // missing-attribute path and yields null. URIType is guarded and simply omitted
                // when absent.
                xw.WriteElementString("URI", attributes["URI"]);
                if (attributes.ContainsKey("URIType"))
                {
                    xw.WriteElementString("URIType", attributes["URIType"]);
                }

                // STP report attributes
                // Description
                xw.WriteElementString("Description", attributes["Desc"]);

                if (!string.IsNullOrEmpty(report.GetAttributeFromPath("ExternalIdentities\\*\\Identifier")))
                {
                    xw.WriteElementString("GUID", report.GetAttributeFromPath("ExternalIdentities\\*\\Identifier"));
                }

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping StMReport Name = {0}, ID = {1}. Unexpected metadata in BuildStMReport\r\nObject XML:\r\n{2}", report.Name, report.ID, report.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing StMReport Name = {0}, ID = {1}. Exception in BuildStMReport\r\nObject XML:\r\n{2}", report.Name, report.ID, report.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build an output string representation of a IR report object.
        /// </summary>
        /// <param name="report">BIReport OMS object</param>
        /// <returns>XML string of a single glass report object.</returns>
        private static string BuildBIReport(OMSObject report)
        {
            // Has the same layout and optional GUID as BuildReport, but writes a BIReport element
            // and passes "BIReport" to the checker.
            try
            {
                var attributes = report.Attributes;

                var check = new VersionChecker(report.Name, "BIReport", report.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Glass report level
                xw.WriteStartElement("BIReport");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);
                
                // Glass report attributes
                // Description
                xw.WriteElementString("Description", attributes["Desc"]);

                if (!string.IsNullOrEmpty(report.GetAttributeFromPath("ExternalIdentities\\*\\Identifier")))
                {
                    xw.WriteElementString("GUID", report.GetAttributeFromPath("ExternalIdentities\\*\\Identifier"));
                }

                // ResponsibleParties
                ExtractResponsibleParties(report, ref xw);

                // Keywords
                ExtractKeywords(report, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping BIReport Name = {0}, ID = {1}. Unexpected metadata in BuildBIReport\r\nObject XML:\r\n{2}", report.Name, report.ID, report.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing BIReport Name = {0}, ID = {1}. Exception in BuildBIReport\r\nObject XML:\r\n{2}", report.Name, report.ID, report.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build a single Information Map object.
        /// </summary>
        /// <param name="imap">IMap OMS object</param>
        /// <returns>XML string of an Information Map object.</returns>
        private static string BuildIMap(OMSObject imap)
        {
            // Writes an InformationMap element with the common fields and Description. A DataType
            // is added based on the class of the first transformation source, followed by the
            // ResponsibleParties and Keywords helpers.
            try
            {
                var attributes = imap.Attributes;

                var check = new VersionChecker(imap.Name, "InformationMap", imap.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Info Map level
                xw.WriteStartElement("InformationMap");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // Info Map - attributes
                // Description
                xw.WriteElementString("Description", attributes["Desc"]);

                // DataType
                if (imap.Associations.ContainsKey("TransformationSources"))
                {
                    var assoc = imap.Associations["TransformationSources"];
                    var tableObj = assoc.Objects[0];

                    // Only the first source is examined: PhysicalTable gives Relational, and any
                    // other class gives Multidimensional. Without a TransformationSources
                    // association no DataType element is written.
                    if (tableObj.ClassName == "PhysicalTable")
                    {
                        xw.WriteElementString("DataType", "Relational");
                    }
                    else
                    {
                        xw.WriteElementString("DataType", "Multidimensional");
                    }
                }

                // ResponsibleParties
                ExtractResponsibleParties(imap, ref xw);

                // Keywords
                ExtractKeywords(imap, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping IMap Name = {0}, ID = {1}. Unexpected metadata in BuildIMap\r\nObject XML:\r\n{2}", imap.Name, imap.ID, imap.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing IMap Name = {0}, ID = {1}. Exception in BuildIMap\r\nObject XML:\r\n{2}", imap.Name, imap.ID, imap.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build a single dataset (OMS table) object.
        /// </summary>
        /// <param name="dataset">Dataset OMS object</param>
        /// <returns>XML string of an Dataset object.</returns>
        private static string BuildDataset(OMSObject dataset)
        {
            // Writes an OMDataset element. Name and DisplayName both carry the Name attribute,
            // while TableName carries GARRETRATableName. Missing library or server information
            // only produces warnings; the dataset is still returned without those elements.
            try
            {
                var attributes = dataset.Attributes;

                var check = new VersionChecker(dataset.Name, "OMDataset", dataset.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Dataset level
                xw.WriteStartElement("OMDataset");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("TableName", attributes["GARRETRATableName"]);
                xw.WriteElementString("DisplayName", attributes["Name"]);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // Dataset level attributes
                // Parent library and server
                if (dataset.Associations.ContainsKey("TablePackage"))
                {
                    OMSObject libObj = null;
                    // The first TablePackage object is either the library itself or a
                    // DatabaseSchema that leads back to its library through UsedByPackages. Only
                    // the first package there is used.
                    var packageObj = dataset.Associations["TablePackage"].Objects[0];

                    switch (packageObj.ClassName)
                    {
                    case "GARRETRALibrary":
                        libObj = packageObj;
                        break;
                    case "DatabaseSchema":
                        if (packageObj.Associations.ContainsKey("UsedByPackages"))
                        {
                            // When UsedByPackages is absent, libObj stays null, so neither Library
                            // nor Servers is written for this table.
                            libObj = packageObj.Associations["UsedByPackages"].Objects[0];
                        }
                        else
                        {
                            s_Logger.Warn("Did not find a UsedByPackages association for a DatabaseSchema. Cannot determine library for table: " + attributes["GARRETRATableName"]);
                        }
                        break;
                    default:
                        // An unknown package class also leaves libObj null, so the dataset is
                        // emitted without Library or Servers.
                        s_Logger.Warn("Object type of object in TablePackage association unknown for table: " + attributes["GARRETRATableName"] + ". Type is: " + packageObj.ClassName);
                        break;
                    }

                    if (libObj != null)
                    {
                        xw.WriteElementString("Library", libObj.Name);

                        if (libObj.Associations.ContainsKey("DeployedComponents"))
                        {
                            // Every object in DeployedComponents becomes its own Server child
                            // inside Servers, unlike BuildProject, which uses only the first
                            // server.
                            xw.WriteStartElement("Servers");
                            foreach (var serverObj in libObj.Associations["DeployedComponents"].Objects)
                            {
                                xw.WriteElementString("Server", serverObj.Name);
                            }

                            xw.WriteEndElement();
                        }
                        else
                        {
                            s_Logger.Warn("Did not find a DeployedComponents association in the library for table: " + attributes["GARRETRATableName"]);
                        }
                    }
                }
                else
                {
                    // Without TablePackage the dataset is still emitted, just with no Library or
                    // Servers elements.
                    s_Logger.Warn("Did not find a TablePackage association. Cannot determine library for table: " + attributes["GARRETRATableName"]);
                }

                // ResponsibleParties
                ExtractResponsibleParties(dataset, ref xw);

                // Keywords
                ExtractKeywords(dataset, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Dataset Name = {0}, ID = {1}. Unexpected metadata in BuildDataset\r\nObject XML:\r\n{2}", 
                        dataset.Name, dataset.ID, dataset.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Dataset Name = {0}, ID = {1}. Exception in BuildDataset\r\nObject XML:\r\n{2}",
                        dataset.Name, dataset.ID, dataset.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build a single OLAP Cube object.
        /// </summary>
        /// <param name="cube">Cube OMS object</param>
        /// <returns>XML string of an OLAP Cube object.</returns>
        private static string BuildCube(OMSObject cube)
        {
            // Writes an OMCube element with its schema name, server name and two time-dimension
            // flags. AssociatedOLAPSchema and the schema's DeployedComponents are read without
            // ContainsKey checks, so a cube lacking either takes the missing-metadata path. Only
            // the first object of each association is used.
            try
            {
                var attributes = cube.Attributes;

                var check = new VersionChecker(cube.Name, "OMCube", cube.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // OLAP Cube level
                xw.WriteStartElement("OMCube");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // OLAP attributes
                // Schema object
                var schemaObj = cube.Associations["AssociatedOLAPSchema"].Objects[0];
                // Schema is the name of the first AssociatedOLAPSchema object, and Server is the
                // name of that schema's first deployed component.
                xw.WriteElementString("Schema", schemaObj.Name);

                // Server object
                var servObj = schemaObj.Associations["DeployedComponents"].Objects[0];
                xw.WriteElementString("Server", servObj.Name);

                // Keywords
                ExtractKeywords(cube, ref xw);

                // HasTimeDim and HasYearLevel
                var hasTimeDim = false;
                var hasYear = false;

                // Keywords are written before the time flags, so HasTimeDim and HasYearLevel are
                // the last children. Only the first dimension whose DimensionType upper-cases to
                // TIME is examined. For example, Geography followed by a time dimension with a
                // level whose LevelType is "16" gives True and True, while a time dimension
                // without Levels gives True and False.
                if (cube.Associations.ContainsKey("Dimensions"))
                {
                    foreach (var dimObj in cube.Associations["Dimensions"].Objects)
                    {
                        // The comparison upper-cases with the invariant culture, so "Time" and
                        // "time" also match. Each dimension checked before a match must carry
                        // DimensionType, or the lookup sends the cube to the catch.
                        if (dimObj.Attributes["DimensionType"].ToUpperInvariant() == "TIME")
                        {
                            hasTimeDim = true;

                            // With no Levels association the dimension loop ends at once, leaving
                            // hasYear false.
                            if (!dimObj.Associations.ContainsKey("Levels"))
                                break;

                            foreach (var levelObj in dimObj.Associations["Levels"].Objects)
                            {
                                // Levels without a LevelType attribute are passed over instead of
                                // failing, and the first matching level ends the level search.
                                if (levelObj.Attributes.ContainsKey("LevelType")
                                    && levelObj.Attributes["LevelType"] == "16")
                                {
                                    // Found year
                                    hasYear = true;
                                    break;
                                }
                            }

                            break; // We found our first Time Dim, we are done
                        }
                    }
                }

                // Both flags are written unconditionally as "True" or "False", including for a
                // cube with no Dimensions association, where both are False.
                xw.WriteElementString("HasTimeDim", hasTimeDim.ToString());
                xw.WriteElementString("HasYearLevel", hasYear.ToString());

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Cube Name = {0}, ID = {1}. Unexpected metadata in BuildCube\r\nObject XML:\r\n{2}", 
                        cube.Name, cube.ID, cube.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Cube Name = {0}, ID = {1}. Exception in BuildCube\r\nObject XML:\r\n{2}", 
                        cube.Name, cube.ID, cube.ToXML()), e);
                }

                throw;
            }
        }

        /// <summary>
        /// Build a single Library object.
        /// </summary>
        /// <param name="library">Library OMS object</param>
        /// <returns>XML string of an Library object.</returns>
        private static string BuildLibrary(OMSObject library)
        {
            // Writes an OMLibrary element with the common fields, Libref and Keywords. It follows
            // no associations, so its output depends only on the attribute map, the checker and
            // the Keywords helper.
            try
            {
                var attributes = library.Attributes;

                var check = new VersionChecker(library.Name, "OMLibrary", library.ID, attributes["UsageVersion"]);
                if (check.AccessAllowed == VersionChecker.eAccess.None)
                {
                    return null;
                }

                var sw = new StringWriter(CultureInfo.InvariantCulture);
                var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented };
                // Library level
                xw.WriteStartElement("OMLibrary");
                xw.WriteElementString("Name", attributes["Name"]);
                xw.WriteElementString("Description", attributes["Desc"]);
                xw.WriteElementString("ID", attributes["Id"]);
                xw.WriteElementString("ReadOnly", (check.AccessAllowed == VersionChecker.eAccess.Read).ToString());
                // Libref is read with the indexer, so a library lacking it is skipped like any
                // other object with a missing attribute.
                xw.WriteElementString("Libref", attributes["Libref"]);
                xw.WriteElementString("CreateDate", attributes["MetadataCreated"]);
                xw.WriteElementString("ModifyDate", attributes["MetadataUpdated"]);

                // Keywords
                ExtractKeywords(library, ref xw);

                xw.WriteEndElement();

                return sw.ToString();
            }
            catch (KeyNotFoundException knf)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Skipping Library Name = {0}, ID = {1}. Unexpected metadata in BuildLibrary\r\nObject XML:\r\n{2}", 
                        library.Name, library.ID, library.ToXML()), knf);
                }

                return null;
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(string.Format("Exception processing Library Name = {0}, ID = {1}. Exception in BuildLibrary\r\nObject XML:\r\n{2}", 
                        library.Name, library.ID, library.ToXML()), e);
                }

                throw;
            }
        }

        #endregion // Private helper methods
    }
}
