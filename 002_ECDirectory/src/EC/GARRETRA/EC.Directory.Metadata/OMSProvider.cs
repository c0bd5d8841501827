/*
 * Builds cached listings of metadata folders, their contents and servers from a metadata server.
 * PopulateFolder fetches one folder (class Tree) with its subfolders and members, sorts the
 * members by PublicType into per-category lists of strings from the Build* methods, and stores
 * every list under the folder path in m_Cache. Folders fetched there also go into m_FolderCache,
 * which GetPath reads when it walks ParentTree links upward, so parent folders should be populated
 * before paths of their contents are built. GetUserFolder finds a named user folder and may create
 * one once if the lookup fails. GetServer and GetServers query server components by name or by
 * class identifier and pass the matches to type-specific builders.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Globalization;
using System.Xml;
using log4net;

namespace GARRETRA.EC.Directory.Metadata
{
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        #region Private methods

        #region Populate

        /// <summary>
        /// Loads the folder whose ID is id and records one list per content category in m_Cache
        /// under the key path. The path argument is used only as that key and is not checked
        /// against id. Every category receives an entry for path, and the entry is null when no
        /// member of that kind was seen.
        /// </summary>
        private void PopulateFolder(string path, string id)
        {
            // Each list starts null and is created only when the first object of its kind arrives.
            // A null entry in m_Cache therefore means no such object was found, while an empty
            // list means objects were seen but every Build call returned null for them.
            List<string> listFolder = null;
            List<string> listStoredProcess = null;
            List<string> listEGProject = null;
            List<string> listSGAWorkspace = null;
            List<string> listExcel = null;
            List<string> listWord = null;
            List<string> listPowerPoint = null;
            List<string> listReport = null;
            List<string> listStMReport = null;
            List<string> listBIReport = null;
            List<string> listOMDataset = null;
            List<string> listOMCube = null;
            List<string> listOMFile = null;
            List<string> listOMLibrary = null;
            List<string> listOMPrompt = null;
            List<string> listOMPromptGroup = null;
            List<string> listInformationMap = null;
            List<string> listDashboard = null;
            List<string> listIndicator = null;
         
            // Holds the latest Build* result and is reused across both loops; it is read only
            // straight after being assigned.
            string str = null;
            // Requests the Subtrees and Members associations of the folder, which the two loops
            // below read.
            string associationsFilter = "<Subtrees/><Members/>";
            // Passed to GetObject as the templates argument. Each element names a metadata class
            // with empty attributes and child association elements. The code here and in GetPath
            // reads fields listed in it: for example, Tree carries ParentTree, and most content
            // classes carry Trees. IsHidden appears only in the ClassifierMap template, so the
            // hidden filter below can only act on objects that come back with that attribute.
            string templates = String.Format(CultureInfo.InvariantCulture, "<Templates>{0}</Templates>",
                "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\"> " +
                "<ParentTree/>" +
                "<Documents/>" +
                "<Keywords/>" +
                "</Tree>" +

                "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> " +
                "<Notes/> " +
                "<Keywords/> " +
                "<ExternalIdentities/>" +
                "</Document>" +

                "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +

                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
                "<ServerContext Name=\"\"/>" +
                "<ServerComponent Name=\"\"/>" +
                "<LogicalServer Name=\"\"><UsedByComponents/></LogicalServer>" +

                "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "<DeployedComponents/>" +
                "</GARRETRALibrary>" +

                "<ClassifierMap Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" UsageVersion=\"\" IsHidden=\"\" PublicType=\"\">" +
                "<TransformationSources/>" +
                "<ComputeLocations/>" +
                "<Extensions/>" +
                "<ClassifierTargets/>" +
                "<Trees/>" +
                "<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                "</ClassifierMap>" +
                "<TextStore Name=\"\" StoredText=\"\"/>" +

                "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                 "<TransformationSources/>" +
                 "<ResponsibleParties/>" +
                "<Trees/>" +
                "<Keywords/>" +
                "<Properties/>" +
                "<ExternalIdentities/>" +
                "</Transformation>" +

                "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                "<Keyword Name=\"\"/>" +

                "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\"><Trees/></Report>" +

                "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "<TablePackage/>" +
                "<Keywords/> <Trees/>" +
                "</PhysicalTable>" +

                "<DatabaseSchema Name=\"\" SchemaName=\"\"><UsedByPackages/></DatabaseSchema>" +

                "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "<AssociatedOLAPSchema/> " +
                "<Dimensions/>" +
                "<Keywords/> <Trees/>" +
                "</Cube>" +

                "<Dimension Name=\"\" DimensionType=\"\"><Levels/></Dimension>" +
                "<SharedDimension Name=\"\" DimensionType=\"\"><Levels/></SharedDimension>" +

                "<Level Name=\"\" LevelType=\"\" />" +

                "<OLAPSchema Name=\"\" PublicType=\"\">" +
                "<DeployedComponents/>" +
                "</OLAPSchema>" +

                "<DatabaseSchema Name=\"\" SchemaName=\"\">" +
                "<DeployedComponents/>" +
                "<UsedByPackages/>" +
                "</DatabaseSchema>" +

                "<ServerComponent Name=\"\"><SourceConnections/></ServerComponent>" +

                "<GARRETRAClientConnection Name=\"\"><Libraries/></GARRETRAClientConnection>" +

                "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +

                "<ResponsibleParty Name=\"\" Role=\"\"><Persons Name=\"\"/></ResponsibleParty>" +

                "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<Person Name=\"\" DisplayName=\"\"/>" +

                "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> " +
                 "<Notes/> " +
                 "<Keywords/> " +
                 "<ExternalIdentities/>" +
                 "</Document>" +

                 "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                 "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                 "<PrimaryType PublicType=\"\"/>"
                );

            // An exception from this fetch is not caught here, so it leaves the method before
            // anything is written to m_Cache or to the folder cache.
            OMSObject folderObj = m_iOMSObject.GetObject("Tree", id, associationsFilter, templates);
            // Only the first copy of a folder seen under each ID is kept, so a later
            // PopulateFolder call for the same folder does not replace it. GetPath takes parent
            // folder names from this cache.
            if (!m_FolderCache.ContainsKey(folderObj.ID))
            {
                m_FolderCache[folderObj.ID] = folderObj;
            }

            // When the folder has no "SubTrees" entry in its associations, this loop is skipped
            // and listFolder stays null, so the folder category records null for this path.
            if (folderObj.Associations.ContainsKey("SubTrees"))
            {
                foreach (OMSObject obj in folderObj.Associations["SubTrees"].Objects)
                {
                    try
                    {
                        // The list is created inside the loop, so a folder with at least one
                        // subfolder gets a list even if every BuildFolder call fails or returns
                        // null.
                        if (listFolder == null)
                        {
                            listFolder = new List<string>();
                        }

                        // Subfolders are built with both flags false; GetUserFolder builds the
                        // user folder root with both set to true.
                        str = BuildFolder(obj, false, false);

                        if (str != null)
                        {
                            listFolder.Add(str);
                        }
                    }
                    catch (Exception err)
                    {
                        // A failure is logged with the parent folder's name, PublicType, class and
                        // ID, not with the failing subfolder's, and the loop moves on to the next
                        // subfolder.
                        LogMetadataError(folderObj.Name,
                                         folderObj.Attributes["PublicType"],
                                         folderObj.ClassName, folderObj.ID,
                                         err.Message);
                    }
                }
            }

            // Members pass three filters before classification: a missing name, a missing
            // PublicType, then a hidden flag. Each skipped object is logged and never reaches a
            // list.
            if (folderObj.Associations.ContainsKey("Members"))
            {
                foreach (OMSObject obj in folderObj.Associations["Members"].Objects)
                {
                    try
                    {
                        //Sometimes we get missing or badly authorized objects
                        //where the only existing attribute is ID
                        //Just skip over these since there's nothing we can do with them.
                        if (string.IsNullOrEmpty(obj.Name))
                        {
                            LogMetadataError("<no name>",
                                             "<unknown>",
                                             obj.ClassName, obj.ID,
                                             "Nameless OMR object");
                            continue;
                        }
                        if (!obj.Attributes.ContainsKey("PublicType"))
                        {
                            //an item without a public type can't be classified,
                            //so there's nothing we can usefully do with it.
                            LogMetadataError(obj.Name, "", obj.ClassName, obj.ID, "Metadata item has no public type.");
                            continue;
                        }
                        // skip hidden objects - assuming that they are technical objects
                        if (!IncludeHiddenObjects && obj.Attributes.ContainsKey("IsHidden") && obj.Attributes["IsHidden"] == "1")
                        {
                            // Hidden members are skipped only when IncludeHiddenObjects is false
                            // and IsHidden is exactly "1". Any other value, or a missing
                            // attribute, lets the object through. This skip is logged at info
                            // level, unlike the two above, which go through LogMetadataError.
                            s_Logger.InfoFormat("Skipping hidden metadata object: Name = {0}, ClassName = {1}", obj.Name, obj.ClassName);
                            continue;
                        }
                        // PublicType selects the target list. Each case creates its list if
                        // needed, calls one builder, and adds only non-null results. Types without
                        // a case fall to default and are dropped without logging.
                        switch (obj.Attributes["PublicType"])
                        {
                            case "StoredProcess":
                                if (listStoredProcess == null)
                                {
                                    listStoredProcess = new List<string>();
                                }

                                if ((str = BuildSP(obj)) != null)
                                {
                                    listStoredProcess.Add(str);
                                }

                                break;
                            // The Project.* types share BuildProject. Its second argument matches
                            // the m_Cache key the list is stored under, so "Project.EG" ends up in
                            // m_Cache["EGProject"] and "Project.AMOPowerPoint" in
                            // m_Cache["AMOPPDocument"].
                            case "Project.EG":
                                if (listEGProject == null)
                                {
                                    listEGProject = new List<string>();
                                }

                                if ((str = BuildProject(obj, "EGProject")) != null)
                                {
                                    listEGProject.Add(str);
                                }

                                break;
                            case "Project.GaWorkspace":
                                if (listSGAWorkspace == null)
                                {
                                    listSGAWorkspace = new List<string>();
                                }

                                if ((str = BuildProject(obj, "SGAWorkspace")) != null)
                                {
                                    listSGAWorkspace.Add(str);
                                }

                                break;
                            case "Project.AMOExcel":
                                if (listExcel == null)
                                {
                                    listExcel = new List<string>();
                                }

                                if ((str = BuildProject(obj, "AMOExcelDocument")) != null)
                                {
                                    listExcel.Add(str);
                                }

                                break;
                            case "Project.AMOWord":
                                if (listWord == null)
                                {
                                    listWord = new List<string>();
                                }

                                if ((str = BuildProject(obj, "AMOWordDocument")) != null)
                                {
                                    listWord.Add(str);
                                }

                                break;
                            case "Project.AMOPowerPoint":
                                if (listPowerPoint == null)
                                {
                                    listPowerPoint = new List<string>();
                                }

                                if ((str = BuildProject(obj, "AMOPPDocument")) != null)
                                {
                                    listPowerPoint.Add(str);
                                }

                                break;
                            // Members of public type "Document" go through BuildFile and are
                            // stored in the OMFile category.
                            case "Document":
                                if (listOMFile == null)
                                {
                                    listOMFile = new List<string>();
                                }

                                if ((str = BuildFile(obj)) != null)
                                {
                                    listOMFile.Add(str);
                                }
                                break;
                            case "Report":
                                if (listReport == null)
                                {
                                    listReport = new List<string>();
                                }

                                if ((str = BuildReport(obj)) != null)
                                {
                                    listReport.Add(str);
                                }
                                break;
                            // StMReport and Report.BI below each have their own builder and land
                            // in the StMReport and BIReport categories, separate from plain
                            // Report.
                            case "StMReport":
                                if (listStMReport == null)
                                {
                                    listStMReport = new List<string>();
                                }

                                if ((str = BuildStMReport(obj)) != null)
                                {
                                    listStMReport.Add(str);
                                }
                                break;
                            case "Report.BI":
                                if (listBIReport == null)
                                {
                                    listBIReport = new List<string>();
                                }

                                if ((str = BuildBIReport(obj)) != null)
                                {
                                    listBIReport.Add(str);
                                }
                                break;
                            // Relational information maps are the only kind handled here; any
                            // other InformationMap public type falls to default and is dropped.
                            case "InformationMap.Relational":
                                if (listInformationMap == null)
                                {
                                    listInformationMap = new List<string>();
                                }

                                if ((str = BuildIMap(obj)) != null)
                                {
                                    listInformationMap.Add(str);
                                }
                                break;
                            // "PhysicalTable" and "Table" below both go through BuildDataset into
                            // the same listOMDataset, so both appear under m_Cache["OMDataset"].
                            case "PhysicalTable":
                                if (listOMDataset == null)
                                {
                                    listOMDataset = new List<string>();
                                }

                                if ((str = BuildDataset(obj)) != null)
                                {
                                    listOMDataset.Add(str);
                                }
                                break;
                            // Cubes are stored under OMCube; the Cube template requests the
                            // AssociatedOLAPSchema and Dimensions associations for them.
                            case "Cube":
                                if (listOMCube == null)
                                {
                                    listOMCube = new List<string>();
                                }

                                if ((str = BuildCube(obj)) != null)
                                {
                                    listOMCube.Add(str);
                                }
                                break;
                            // Libraries are stored under OMLibrary through BuildLibrary.
                            case "Library":
                                if (listOMLibrary == null)
                                {
                                    listOMLibrary = new List<string>();
                                }

                                if ((str = BuildLibrary(obj)) != null)
                                {
                                    listOMLibrary.Add(str);
                                }
                                break;
                            case "Table":
                                if (listOMDataset == null)
                                {
                                    listOMDataset = new List<string>();
                                }

                                if ((str = BuildDataset(obj)) != null)
                                {
                                    listOMDataset.Add(str);
                                }
                                break;
                            // Prompt and PromptGroup each keep their own list and their own
                            // m_Cache category.
                            case "Prompt":
                                if (listOMPrompt == null)
                                {
                                    listOMPrompt = new List<string>();
                                }

                                if ((str = BuildPrompt(obj)) != null)
                                {
                                    listOMPrompt.Add(str);
                                }
                                break;
                            case "PromptGroup":
                                if (listOMPromptGroup == null)
                                {
                                    listOMPromptGroup = new List<string>();
                                }

                                if ((str = BuildPromptGroup(obj)) != null)
                                {
                                    listOMPromptGroup.Add(str);
                                }
                                break;
                            // A Report.Component member is offered to both BuildDashboard and
                            // BuildIndicator, so one object can appear in both the Dashboard and
                            // the Indicator lists. Both lists are created here even if both
                            // builders return null.
                            case "Report.Component":
                                if (listDashboard == null)
                                {
                                    listDashboard = new List<string>();
                                }

                                if ((str = BuildDashboard(obj)) != null)
                                {
                                    listDashboard.Add(str);
                                }
                                if (listIndicator == null)
                                {
                                    listIndicator = new List<string>();
                                }

                                if ((str = BuildIndicator(obj)) != null)
                                {
                                    listIndicator.Add(str);
                                }
                                break;

                            // Dashboard and Indicator members each go through only their own
                            // builder, unlike Report.Component above.
                            case "Dashboard":
                                if (listDashboard == null)
                                {
                                    listDashboard = new List<string>();
                                }

                                if ((str = BuildDashboard(obj)) != null)
                                {
                                    listDashboard.Add(str);
                                }
                                break;

                            case "Indicator":
                                if (listIndicator == null)
                                {
                                    listIndicator = new List<string>();
                                }

                                if ((str = BuildIndicator(obj)) != null)
                                {
                                    listIndicator.Add(str);
                                }
                                break;

                            // Unlisted public types are ignored silently, so adding a category
                            // needs a case here, a new list, and an m_Cache entry below.
                            default:
                                break;
                        }
                    }
                    catch (Exception err)
                    {
                        // An exception from any builder is logged with the member's own details,
                        // and the loop continues with the next member. The ContainsKey check keeps
                        // the logging itself from reading a missing PublicType.
                        string type = obj.Attributes.ContainsKey("PublicType") ?
                                        obj.Attributes["PublicType"] : "";
                        LogMetadataError(obj.Name, type, obj.ClassName, obj.ID, err);
                    }
                }
            }

            // This runs only after both loops finish. A failure in the folder fetch leaves m_Cache
            // untouched for this path, while per-object failures only leave those objects out.
            // Every category gets an entry for path, including the null lists.
            m_Cache["OMFolder"].Add(path, listFolder);
            m_Cache["InformationMap"].Add(path, listInformationMap);
            m_Cache["StoredProcess"].Add(path, listStoredProcess);
            m_Cache["EGProject"].Add(path, listEGProject);
            m_Cache["SGAWorkspace"].Add(path, listSGAWorkspace);
            m_Cache["AMOExcelDocument"].Add(path, listExcel);
            m_Cache["AMOWordDocument"].Add(path, listWord);
            m_Cache["AMOPPDocument"].Add(path, listPowerPoint);
            m_Cache["Report"].Add(path, listReport);
            m_Cache["StMReport"].Add(path, listStMReport);
            m_Cache["BIReport"].Add(path, listBIReport);
            m_Cache["OMDataset"].Add(path, listOMDataset);
            m_Cache["OMCube"].Add(path, listOMCube);
            m_Cache["OMFile"].Add(path, listOMFile);
            m_Cache["OMLibrary"].Add(path, listOMLibrary);
            m_Cache["Prompt"].Add(path, listOMPrompt);
            m_Cache["PromptGroup"].Add(path, listOMPromptGroup);
            m_Cache["Dashboard"].Add(path, listDashboard);
            m_Cache["Indicator"].Add(path, listIndicator);
        }

        /// <summary>
        /// Returns the built string for the user folder named name, or null when it cannot be found
        /// or created. Errors from DoRequest, XML parsing, GetObject or BuildFolder are caught and
        /// logged rather than thrown to the caller.
        /// </summary>
        private string GetUserFolder(string name)
        {
            //GET USER FOLDER STRUCTURE
            try
            {
                // Asks the server for the user folder called name, with PersonName left empty.
                string treeFilter = String.Format(CultureInfo.InvariantCulture,
                    "<GetUserFolders><Tree PersonName=\"\" FolderName=\"{0}\"/></GetUserFolders>", name);

                // DoRequest returns the response as XML text, which is parsed before the folder
                // element is picked out.
                string strUserFolders = DoRequest(treeFilter);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(strUserFolders);

                // The first child of the response's first node is taken as the Tree element. Only
                // its ID is used, because the folder is fetched again below with the full
                // templates.
                OMSObject folder = new OMSObject(xmlDoc.FirstChild.FirstChild);

                // Uses the same associations as PopulateFolder. The templates largely repeat
                // PopulateFolder's set, with an extra Person element at the end.
                string associationsFilter = "<Subtrees/><Members/>";
                string templates = String.Format(CultureInfo.InvariantCulture, "<Templates>{0}</Templates>",
                    "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                    "<ParentTree/>" +
                    "<Documents/>" +
                    "<Keywords/>" +
                     "</Tree>" +

                    "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> " +
                    "<Notes/> " +
                    "<Keywords/> " +
                    "<ExternalIdentities/>" +
                     "</Document>" +

                      "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                      "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +

                      "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                      "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
                      "<ServerContext Name=\"\"/>" +
                      "<ServerComponent Name=\"\"/>" +
                      "<LogicalServer Name=\"\"><UsedByComponents/></LogicalServer>" +

                       "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                       "<DeployedComponents/>" +
                        "</GARRETRALibrary>" +

                        "<ClassifierMap Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" UsageVersion=\"\" IsHidden=\"\" PublicType=\"\">" +
                        "<TransformationSources/>" +
                        "<ComputeLocations/>" +
                        "<Extensions/>" +
                        "<ClassifierTargets/>" +
                        "<Trees/>" +
                        "<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                         "</ClassifierMap>" +
                        "<TextStore Name=\"\" StoredText=\"\"/>" +

                        "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                         "<TransformationSources/>" +
                         "<ResponsibleParties/>" +
                        "<Trees/>" +
                        "<Keywords/>" +
                        "<Properties/>" +
                        "<ExternalIdentities/>" +
                        "</Transformation>" +

                         "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                         "<Keyword Name=\"\"/>" +

                        "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\"><Trees/></Report>" +

                        "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                         "<TablePackage/>" +
                         "<Keywords/> <Trees/>" +
                         "</PhysicalTable>" +

                         "<DatabaseSchema Name=\"\" SchemaName=\"\"><UsedByPackages/></DatabaseSchema>" +

                         "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                          "<AssociatedOLAPSchema/> " +
                          "<Dimensions/>" +
                          "<Keywords/> <Trees/>" +
                           "</Cube>" +

                           "<Dimension Name=\"\" DimensionType=\"\"><Levels/></Dimension>" +
                           "<SharedDimension Name=\"\" DimensionType=\"\"><Levels/></SharedDimension>" +

                           "<Level Name=\"\" LevelType=\"\" />" +

                            "<OLAPSchema Name=\"\" PublicType=\"\">" +
                             "<DeployedComponents/>" +
                              "</OLAPSchema>" +

                                "<DatabaseSchema Name=\"\" SchemaName=\"\">" +
                                 "<DeployedComponents/>" +
                                 "<UsedByPackages/>" +
                                  "</DatabaseSchema>" +

                                   "<ServerComponent Name=\"\"><SourceConnections/></ServerComponent>" +

                                    "<GARRETRAClientConnection Name=\"\"><Libraries/></GARRETRAClientConnection>" +

                                     "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                      "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +

                                       "<ResponsibleParty Name=\"\" Role=\"\"><Persons Name=\"\"/></ResponsibleParty>" +

                                        "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                         "<Person Name=\"\" DisplayName=\"\"/>" +

                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> " +
                                           "<Notes/> " +
                                           "<Keywords/> " +
                                           "<ExternalIdentities/>" +
                                            "</Document>" +

                                            "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                            "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                            "<PrimaryType PublicType=\"\"/>" +

                                             "<Person Name=\"\" DisplayName=\"\"/>");

                // Re-fetches the folder by ID so that its Subtrees, Members and attributes are
                // present for BuildFolder.
                folder = m_iOMSObject.GetObject("Tree", folder.ID, associationsFilter, templates);

                // Unlike PopulateFolder's subfolders, the user folder is built with both flags
                // true.
                return BuildFolder(folder, true, true);
            }
            catch (Exception treeError)
            {
                // Logs the inner exception's message when there is one, and otherwise the caught
                // exception's message.
                s_Logger.Warn("Query for user folder failed");
                s_Logger.Warn(String.Format(CultureInfo.InvariantCulture, 
                    "  Exception: {0}", (treeError.InnerException ?? treeError).Message));

                // m_fCreateUserFolder is set before the attempt, and nothing here resets it.
                // Creation is therefore tried at most once while the flag stays set, and later
                // failures go straight to returning null.
                if (!m_fCreateUserFolder)
                {
                    //WE COULDN'T FIND THE USER FOLDER - LET'S TRY ADDING A NEW ONE
                    //   BECAUSE WE DON'T HAVE A USER FOLDER, ATTACHING THE NEW FOLDER
                    //   IS THE ONLY OPTION
                    //
                    //   WE ONLY TRY THIS ONCE AND RECALL GetUserFolder
                    m_fCreateUserFolder = true;

                    // The folder is always created with the name "My Folder", whatever name is
                    // being looked up.
                    string treeFilter = "<AddUserFolders><Tree PersonName=\"\" FolderName=\"My Folder\"/></AddUserFolders>";

                    try
                    {
                        DoRequest(treeFilter);

                        // The retry runs the whole method again, including its catch. Because the
                        // flag is already true, a second failure returns null instead of trying to
                        // create the folder again.
                        return GetUserFolder(name); //this will now succeed, since we (presumably) just added the folder
                    }
                    catch (Exception addTreeError)
                    {
                        // A creation failure is logged at error level and falls through to return
                        // null.
                        s_Logger.Error("Attempt to create user folder failed");
                        s_Logger.Error(String.Format(CultureInfo.InvariantCulture, 
                            "  Exception: {0}", (addTreeError.InnerException ?? addTreeError).Message));
                    }
                }

                return null;
            }
        }

        #endregion

        #region GetPath and friends

        /// <summary>
        /// Builds a string representing the full path of a metadata object. An error is thrown
        /// if m_FolderCache has not been properly initialized (it's only temporarily cached, so it's
        /// the caller's responsibility to ensure that the cache is built).
        /// </summary>
        /// <param name="obj">The object</param>
        /// <param name="fAddSelf">Whether to include <c>obj</c> itself in the path</param>
        /// <returns>A full metadata path</returns>
        private string GetPath(OMSObject obj, bool fAddSelf)
        {
            // The path is built from the object upward by inserting each parent name at position
            // 0. Example with fAddSelf true: object "Sales" in folder "Reports", whose parent
            // "Shared" has no ParentTree. The steps give "Sales", "/Sales", "Reports/Sales",
            // "/Reports/Sales", "Shared/Reports/Sales", and the final insert gives
            // "/Shared/Reports/Sales". With fAddSelf false the result is "/Shared/Reports", the
            // path of the containing folder.
            StringBuilder strPath = new StringBuilder();

            if (fAddSelf)
            {
                strPath.Append(obj.Name);
            }
            // Holds the folder whose name is prepended next; null ends the walk.
            OMSObject self = null;

            //start from the folder that contains the object
            if (obj.ClassName == "Tree" && obj.Associations.ContainsKey("ParentTree"))
            {
                // Only the first ParentTree entry is followed. A root folder without one leaves
                // self null, so the result is "/" followed by its own name, or just "/".
                self = obj.Associations["ParentTree"].Objects[0];
            }
            else if (obj.ClassName != "Tree")
            {
                // Non-folder objects start from the first entry of their Trees association. That
                // entry is read without a ContainsKey check, so such objects must have been
                // fetched with Trees populated.
                self = obj.Associations["Trees"].Objects[0];
            }

            //Add our parent folder to the path and then it's parent folder, until there is no parent folder left
            while (self != null)
            {
                //Objects obtained from Associations contain only one attribute, ID. We need
                //some more to go with it. If we have that attribute, we already *have* the cached
                //version and don't need to fetch it from the server again
                if (self.Attributes.Count == 1)
                {
                    // A folder with more than one attribute is used as it is, even when a cached
                    // copy exists. When the ID is missing from m_FolderCache, the stub is kept,
                    // and the walk continues only if the stub itself has a ParentTree association.
                    OMSObject cachedVersion = GetCachedFolder(self.ID);
                    self = cachedVersion ?? self; //replace new version with cached
                }

                if (strPath.Length > 0)
                {
                    // The separator is added only when the path already holds text, so with
                    // fAddSelf false the first folder name gets no trailing slash.
                    strPath.Insert(0, '/');
                }

                strPath.Insert(0, self.Name);

                if (self.Associations.ContainsKey("ParentTree"))
                {
                    // As at the start, only the first ParentTree entry is followed; any further
                    // entries are ignored.
                    self = self.Associations["ParentTree"].Objects[0];
                }
                else
                {
                    self = null;
                }
            }

            //the folder that represents /Projects/ doesn't come back with a name,
            //so we have to add the string beginning for those folders
            strPath.Insert(0, '/');

            return strPath.ToString();
        }

        /// <summary>
        /// Returns a folder that lives in m_FolderCache. Null if no such folder exists.
        /// </summary>
        /// <param name="id">The folder ID</param>
        /// <returns>The folder specified by <c>id</c></returns>
        private OMSObject GetCachedFolder(string id)
        {
            // Returns null rather than throwing for an unknown ID, which lets GetPath fall back to
            // the association stub.
            if (m_FolderCache.ContainsKey(id))
            {
                return m_FolderCache[id];
            }
            return null;
        }

        /// <summary>
        /// Read by PopulateFolder's member filter: when false, members whose IsHidden attribute is
        /// "1" are left out of every list. A change affects only PopulateFolder calls made
        /// afterwards, because earlier results already sit in m_Cache.
        /// </summary>
        internal bool IncludeHiddenObjects
        {
            get { return m_IncludeHiddenObjects; }
            set { m_IncludeHiddenObjects = value; }
        }

        #endregion

        #region GetLibraries and friends
        /// <summary>
        /// Finds the server component whose Name equals name and builds it with the builder chosen
        /// by className: "Server", "OlapServer" or "StoredProcessServer". Returns null when nothing
        /// matches or className is none of these. Only the first match is built if several share
        /// the name, and unlike GetServers, builder exceptions are not caught here.
        /// </summary>
        private string GetServer(string name, string className, string omsName)
        {
            // The XMLSelect search filters by Name. The templates choose the attributes and
            // associations returned for server components, contexts, logical servers, TCP/IP
            // connections, authentication domains, properties, machines and extensions. GetServers
            // uses the same template set with a ClassIdentifier search instead.
            string request = String.Format(CultureInfo.InvariantCulture, "<XMLSelect search=\"*[@Name='{0}']\"/><Templates>{1}</Templates>", name,
                "<ServerComponent Name=\"\" ClassIdentifier=\"\">" +
                "<Properties/>" +
                "<AssociatedMachine/>" +
                "<SourceConnections/>" +
                "<ServiceTypes/>" +
                "<UsingComponents/> <SoftwareTrees/>" +
                 "</ServerComponent>" +
                 "<ServerContext Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\">" +
                "<UsingComponents/>" +
                "<Extensions/>" +
                "<ServiceTypes/>" +
                "</ServerContext>" +

                "<LogicalServer Name=\"\" Desc=\"\" ClassIdentifier=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "<UsingComponents/>" +
                "<Properties/>" +
                 "<Extensions/>" +
                  "</LogicalServer>" +


                 "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\">" +
                " <Domain/>" +
                "<Properties/>" +
                 "</TCPIPConnection>" +


                 "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                  "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +

                  "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                   "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +

                    "<Machine Name=\"\" UsageVersion=\"\"/>" +
                     "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>"
                     );

            Collection<OMSObject> objects = m_iOMSObject.GetObjects(omsName, request);
            // An empty result, or a className with no case below, falls through to return null.
            if (objects.Count > 0)
            {
                switch (className)
                {
                    case "Server":
                        return BuildServer(objects[0]);

                    case "OlapServer":
                        return BuildOlapServer(objects[0]);

                    case "StoredProcessServer":
                        return BuildStoredProcessServer(objects[0]);
                }
            }
            return null;
        }

        /// <summary>
        /// Builds every server component whose ClassIdentifier equals classID, using the builder
        /// selected by className. Returns an empty list when nothing matches, when className is
        /// unknown, or when every build fails or returns null; exceptions from GetObjects itself
        /// are not caught.
        /// </summary>
        private List<string> GetServers(string className, string omsName, string classID)
        {
            string request = String.Format(CultureInfo.InvariantCulture, "<XMLSelect search=\"*[@ClassIdentifier='{0}']\"/><Templates>{1}</Templates>", classID,
                "<ServerComponent Name=\"\" ClassIdentifier=\"\">" +
                "<Properties/>" +
                "<AssociatedMachine/>" +
                "<SourceConnections/>" +
                "<ServiceTypes/>" +
                "<UsingComponents/> <SoftwareTrees/>" +
                 "</ServerComponent>" +
                 "<ServerContext Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\">" +
                "<UsingComponents/>" +
                "<Extensions/>" +
                "<ServiceTypes/>" +
                "</ServerContext>" +

                "<LogicalServer Name=\"\" Desc=\"\" ClassIdentifier=\"\" PublicType=\"\" UsageVersion=\"\">" +
                "<UsingComponents/>" +
                "<Properties/>" +
                 "<Extensions/>" +
                  "</LogicalServer>" +


                 "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\">" +
                " <Domain/>" +
                "<Properties/>" +
                 "</TCPIPConnection>" +


                 "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                  "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +

                  "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                   "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +

                    "<Machine Name=\"\" UsageVersion=\"\"/>" +
                     "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>"
                     );

            // The list is created up front, so the method returns an empty list rather than null
            // when nothing is found.
            List<string> servers = new List<string>();
            Collection<OMSObject> objects = m_iOMSObject.GetObjects(omsName, request);
            foreach (OMSObject obj in objects)
            {
                try
                {
                    string str = null;
                    // An unknown className leaves str null, so each object is skipped without
                    // logging.
                    switch (className)
                    {
                        case "Server":
                            str = BuildServer(obj);
                            break;

                        case "OlapServer":
                            str = BuildOlapServer(obj);
                            break;

                        case "StoredProcessServer":
                            str = BuildStoredProcessServer(obj);
                            break;
                    }

                    if (str != null)
                    {
                        servers.Add(str);
                    }
                }
                catch (Exception err)
                {
                    // A failing object is logged and skipped, and the remaining servers are still
                    // built and returned.
                    LogMetadataError(obj.Name, obj.Attributes["PublicType"], obj.ClassName, obj.ID, err.Message);
                }
            }

            return servers;
        }

        #endregion

        #endregion
    }
}
