/*
 * Reads directory objects (libraries, users, groups, folder contents and several kinds of server)
 * from a metadata service and turns each one into a small XML string, and also implements get,
 * add, update and delete of metadata objects over raw metadata calls. The list builders send a
 * template search through m_iOMSObject.GetObjects, pass each returned object through
 * VersionChecker, and skip any object whose access is None. Each accepted object gets its own
 * XmlTextWriter over a StringWriter, so every list entry is a standalone fragment. A failure on
 * one object is logged and skipped, so one bad entry does not stop the rest of the list. The
 * server builders return null for contexts of the wrong kind or with incomplete links. GetMetadata
 * wraps the underlying call, restores the connection and retries when NeedRestore says so, and
 * traces every attempt when tracing is on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Globalization;
using System.Xml;

using GARRETRA.EC.Utilities;
using GARRETRA.EC.Directory.Metadata;

using SASOMI;

namespace GARRETRA.EC.Directory.Metadata
{
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        #region Library Member Functions

        /// <summary>
        /// Returns one LIBRARY fragment for each library that has a deployed component whose Name
        /// equals parms[1]. parms must hold at least two entries, or indexing throws before any
        /// query is sent.
        /// </summary>
        List<String> GetLibraries( string[] parms )
        {
            string server = parms[ 1 ];
            // The XMLSelect filter keeps only objects with a DeployedComponents entry named after
            // the server. The templates set which attributes and associations come back for each
            // class. The paths read below (UsingPackages, LibraryConnection, DefaultLogin, Trees)
            // can only resolve through classes listed here, so a template must be added before any
            // new path is read.
            string search = String.Format(CultureInfo.InvariantCulture,
                "<XMLSelect search=\"*[DeployedComponents/*[@Name = '{0}']]\"/>" +
                "<Templates>" +
                "<Directory Name=\"\" DirectoryName=\"\">\t<Properties/>\t<DeployedComponents/></Directory>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent>" +
                "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>\t<Properties/></TCPIPConnection>" +
                "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
                "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\" IsDBMSLibname=\"\" IsPreassigned=\"\" Engine=\"\">\t<LibraryConnection/>\t<DeployedComponents/>\t<UsingPackages/>\t<Properties/>\t<Extensions/> <Trees/> <DefaultLogin/></GARRETRALibrary>" +
                "<Login UserID=\"\" Password=\"\" Id=\"\" PublicType=\"\">\t<Domain/>\t<AssociatedIdentity/></Login>" +
                "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<Person Name=\"\" DisplayName=\"\"/>" +
                "<IdentityGroup Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" DisplayName=\"\" GroupType=\"\"/>" +
                "<DatabaseSchema Name=\"\" SchemaName=\"\"/>" +
                "<GARRETRAClientConnection Name=\"\" AuthenticationType=\"\" ApplicationProtocol=\"\" RemoteAddress=\"\" Port=\"\">\t<Properties/>\t<Domain/>\t<Source/></GARRETRAClientConnection>" +
                "<ServerContext Name=\"\">\t<Extensions/></ServerContext>" +
                "<ServerComponent ClassIdentifier=\"\" Name=\"\">   <Properties/>   <SourceConnections/></ServerComponent>" +
                "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>\t<Properties/></TCPIPConnection>" +
                "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                "<Login Name=\"\" UserID=\"\" Password=\"\"/>" +
                "<File Name=\"\" FileName=\"\" TextRole=\"\"/>" +
                "<Tree Name=\"\"> <ParentTree/></Tree>" +
                "</Templates>", server);

            List<String> parsedData    = new List<String>();
            // The result list is filled only at the end of a successful pass through the loop
            // body, so it never holds a half-written library.
            Collection<OMSObject> lds  = m_iOMSObject.GetObjects("GARRETRALibrary", search);
            foreach (OMSObject ld in lds)
            {
                // Any exception in this block goes to LogMetadataError and the loop moves on. The
                // fragment being written is dropped, because it is only added to parsedData after
                // the closing element is written.
                try
                {
                    // Access comes from the UsageVersion attribute. None drops the library, and
                    // Read makes the ReadOnly element below True.
                    VersionChecker v = new VersionChecker(ld.Name, "Library",
                        ld.ID, ld.Attributes["UsageVersion"]);

                    if (VersionChecker.eAccess.None == v.AccessAllowed)
                        continue;

                    // No WriteStartDocument here, so library entries carry no XML declaration. The
                    // user, group and OLAP fragments do carry one.
                    StringWriter stringWriter        = new System.IO.StringWriter(CultureInfo.InvariantCulture);
                    XmlTextWriter responseWriter     = new XmlTextWriter(stringWriter);
                    responseWriter.Formatting        = Formatting.Indented;

                    responseWriter.WriteStartElement("LIBRARY");
                    responseWriter.WriteElementString("Name", ld.Attributes["Name"]);
                    responseWriter.WriteElementString("ID", ld.Attributes["Id"]);
                    responseWriter.WriteElementString("Description", ld.Attributes["Desc"]);
                    responseWriter.WriteElementString("Server", server);
                    responseWriter.WriteElementString("Engine", ld.Attributes["Engine"]);
                    
                    string libref;
                    // A missing Libref key and a blank value are handled the same way by the
                    // IsNullOrWhiteSpace check that follows.
                    if (ld.Attributes.ContainsKey("Libref"))
                        libref = ld.Attributes["Libref"];
                    else
                        libref = string.Empty;
                    if (string.IsNullOrWhiteSpace(libref))
                    {
                        // The setting is compared in lower case, so "TRUE" and "True" both enable
                        // the fallback. Any other value skips the library.
                        if ("true" == GARRETRA.EC.Utilities.SystemSettings.Get("Directory.AllowMissingLibrefs").ToLowerInvariant())
                        {
                            // The fallback libref is the last eight characters of the Id. For
                            // example, Id "A5B6C7D8.B1000001" gives "B1000001". An Id shorter than
                            // eight characters throws ArgumentOutOfRangeException, which the
                            // per-library handler logs.
                            libref = ld.Attributes["Id"].Substring(ld.Attributes["Id"].Length - 8, 8);
                            s_Logger.WarnFormat("Library named {0} with metadata ID {1} has no libref set in metadata. Setting libref to {2}.",
                                                ld.Attributes["Name"],
                                                ld.Attributes["Id"],
                                                libref);
                        }
                        else
                        {
                            s_Logger.WarnFormat("Skipping library named {0} with metadata ID {1} because it has no libref set.",
                                                ld.Attributes["Name"],
                                                ld.Attributes["Id"]);
                            // Skipping here leaves the partly written writer unused, and nothing
                            // for this library reaches parsedData.
                            continue;
                        }
                    }
                    responseWriter.WriteElementString("Libref", libref);
                    
                    // bool.ToString gives "True" or "False" with a capital letter, while IsDBMS on
                    // the next line is written in lower case. Consumers must read the two forms
                    // differently.
                    responseWriter.WriteElementString("ReadOnly",
                        ((VersionChecker.eAccess.Read == v.AccessAllowed) ? true : false).ToString());

                    responseWriter.WriteElementString("IsDBMS", ld.Attributes["IsDBMSLibname"] == "1" ? "true" : "false");

                    string value;

                    // Read now but only used when AssignMode is chosen. There, "1" forces
                    // AssignMode to 3 whatever the extension says.
                    bool isPreassigned = ld.Attributes["IsPreassigned"] == "1";

                    // IsWebDAV is written only when the looked-up SupportsWebDAV default value is
                    // "1". Otherwise the element is absent rather than false.
                    value = ld.GetAttributeFromPath(
                                "UsingPackages\\*\\Properties\\SupportsWebDAV\\DefaultValue"
                            );
                    if (null != value && value == "1")
                    {
                        responseWriter.WriteElementString("IsWebDAV",
                            true.ToString());
                    }

                    // The library connection's authentication domain comes first. If that path
                    // yields null, a domain is looked up through the used packages' deployed
                    // components and their source connections. If both are null, no AuthDomain
                    // element is written.
                    value = ld.GetAttributeFromPath(
                                "LibraryConnection\\*\\Domain\\class=AuthenticationDomain\\Name"
                            );
                    if (null != value)
                    {
                        responseWriter.WriteElementString("AuthDomain", value);
                    }
                    else
                    {
                        string domainName = ld.GetAttributeFromPath("UsingPackages\\*\\DeployedComponents\\*\\SourceConnections\\*\\Domain\\class=AuthenticationDomain\\Name");
                        if (null != domainName)
                        {
                            responseWriter.WriteElementString("AuthDomain", domainName);
                        }
                    }

                    // Each DBMS lookup has its own empty catch, so a failure to resolve DBServer
                    // does not stop DBSchema. Neither failure reaches the per-library handler.
                    if (ld.Attributes["IsDBMSLibname"] == "1")
                    {
                        try
                        {
                            value = ld.GetAttributeFromPath(
                                        "LibraryConnection\\*\\Source\\class=ServerComponent\\Name"
                                    );
                            if (null != value)
                            {
                                responseWriter.WriteElementString("DBServer",
                                    value);
                            }
                        }
                        catch { }
                        try
                        {
                            value = ld.GetAttributeFromPath(
                                        "UsingPackages\\class=DatabaseSchema\\SchemaName"
                                    );
                            if (null != value)
                            {
                                responseWriter.WriteElementString("DBSchema",
                                    value);
                            }
                        }
                        catch { }
                    }

                    // Folder is written only when the Trees association came back, and its value
                    // is built by GetPath.
                    if (ld.Associations.ContainsKey("Trees"))
                    {
                        responseWriter.WriteElementString("Folder",
                            GetPath(ld, false));
                    }

                    // Chosen in order: preassigned, then the AssignMode extension, then "1". For
                    // example, IsPreassigned "1" with an extension of "2" still writes 3.
                    if (isPreassigned)
                    {
                        responseWriter.WriteElementString("AssignMode",
                            "3");
                    }
                    else if (ld.Extensions.ContainsKey("AssignMode"))
                    {
                        responseWriter.WriteElementString("AssignMode",
                            ld.Extensions["AssignMode"].ToString());
                    }
                    else
                    {
                        responseWriter.WriteElementString("AssignMode",
                            "1");
                    }

                    // This reads the extension directly, not the AssignMode chosen above. A
                    // preassigned library with no AssignMode extension therefore writes AssignMode
                    // 3 and UsesMLE True. An extension of "3" or any value other than 1, 2 or 4
                    // gives False.
                    if (!ld.Extensions.ContainsKey("AssignMode")
                        || "1" == ld.Extensions["AssignMode"].ToString() || "2" == ld.Extensions["AssignMode"].ToString() 
                        || "4" == ld.Extensions["AssignMode"].ToString())
                    {
                        responseWriter.WriteElementString("UsesMLE",
                            true.ToString());
                    }
                    else
                    {
                        responseWriter.WriteElementString("UsesMLE",
                            false.ToString());
                    }

                    // This default is kept only when no recognized authentication type is found
                    // below and no DefaultLogin exists. DBMS libraries start at Cache and others
                    // at None.
                    string LoginMode = (ld.Attributes["IsDBMSLibname"] == "1") ? "Cache" : "None";

                    // For this one engine, the authentication setting is the AuthService property
                    // of components that use the connection's source. Every other engine reads the
                    // connection's AuthenticationType.
                    if (ld.Attributes["Engine"] == "SASTS")
                    {
                        value = ld.GetAttributeFromPath(
                                    "LibraryConnection\\*\\Source\\*\\UsedByComponents\\*\\Properties\\AuthService"
                                );
                    }
                    else
                    {
                        value = ld.GetAttributeFromPath(
                                    "LibraryConnection\\*\\AuthenticationType"
                                );
                    }
                    
                    // SASIOLA with no AuthenticationType will default to None
                    if (ld.Attributes["Engine"] == "SASIOLA" && String.IsNullOrWhiteSpace(value))
                    {
                        value = "NONE";
                    }
                    
                    // The match ignores case because of ToUpperInvariant. An unlisted value such
                    // as "HOST" leaves the default from the line that sets LoginMode.
                    if (null != value)
                    {
                        switch (value.ToUpperInvariant())
                        {
                            case "NONE"   : { LoginMode = "None"; break; }
                            case "PROMPT" : { LoginMode = "Prompt"; break; }
                            case "USER/PASSWORD" : { LoginMode = "Cache"; break; }
                            case "METADATA" : { LoginMode = "OTP"; break; }
                        }
                    }

                    // Only the first default login is used. Its presence writes LoginMode Fixed
                    // and discards the computed LoginMode.
                    if (ld.Associations.ContainsKey("DefaultLogin"))
                    {
                        OMSObject login = ld.Associations["DefaultLogin"].Objects[0];

                        responseWriter.WriteElementString("Userid",
                            login.Attributes["UserID"]);

                        responseWriter.WriteElementString("Password",
                            GetDefaultLoginPassword(login));

                        responseWriter.WriteElementString("LoginMode", // overwrite login mode
                            "Fixed");
                    }
                    else
                    {
                        responseWriter.WriteElementString("LoginMode",
                            LoginMode);
                    }

                    string path;
                    string options;

                    path = null; options = null;

                    // ExtractLibrefInfo fills both out values. Each one is written only when it is
                    // non-null, so a library can have Path without Options or the reverse.
                    Util.ExtractLibrefInfo(ld, out path, out options);

                    if (null != path)
                        responseWriter.WriteElementString("Path",
                            string.Format(CultureInfo.InvariantCulture, "{0}", path));

                    if (null != options)
                        responseWriter.WriteElementString("Options",
                            options);

                    // Closes LIBRARY. The writer's text is read from the StringWriter on the next
                    // step.
                    responseWriter.WriteEndElement();

                    parsedData.Add(stringWriter.ToString());
                }
                catch (Exception e)
                {
                    // The log entry carries the name, public type, class, Id and message of the
                    // failing library.
                    LogMetadataError(ld.Name, ld.Attributes["PublicType"], ld.ClassName, ld.ID, e.Message);
                }
            }

            // Never null. When no library matched or all were skipped, the list is empty.
            return parsedData;
        }

        #endregion Library Memeber Functions
        #region User Member Functions

        /// <summary>
        /// Returns one User fragment for each accessible Person. The template asks only for Name,
        /// Desc, DisplayName and UsageVersion, which are the attributes read below.
        /// </summary>
        List<String> GetUsers()
        {
            const string search = "<Templates><Person Name=\"\" Desc=\"\" DisplayName=\"\" UsageVersion=\"\"></Person></Templates>";

            List<String> parsedData            = new List<String>();
            Collection<OMSObject> people          = m_iOMSObject.GetObjects("Person", search);

            foreach (OMSObject person in people)
            {
                // A failure on one person is logged and that person is left out. The remaining
                // people are still processed.
                try
                {
                    VersionChecker v = new VersionChecker(person.Name, "User",
                        person.ID, person.Attributes["UsageVersion"]);

                    if (VersionChecker.eAccess.None == v.AccessAllowed)
                        continue;

                    StringWriter stringWriter        = new System.IO.StringWriter(CultureInfo.InvariantCulture);
                    XmlTextWriter responseWriter     = new XmlTextWriter(stringWriter);
                    responseWriter.Formatting        = Formatting.Indented;

                    // Starts each entry with an XML declaration. Over a StringWriter this declares
                    // utf-16 encoding.
                    responseWriter.WriteStartDocument();

                    responseWriter.WriteStartElement("User");
                    responseWriter.WriteElementString("Name", person.Name);
                    responseWriter.WriteElementString("DisplayName", person.Attributes["DisplayName"]);
                    // ID and Key both carry the object ID, so consumers can use either field.
                    responseWriter.WriteElementString("ID", person.ID);
                    responseWriter.WriteElementString("Key", person.ID);
                    responseWriter.WriteElementString("Description", person.Attributes["Desc"]);

                    responseWriter.WriteEndElement();

                    // WriteEndDocument closes anything still open and completes the standalone
                    // document for this entry.
                    responseWriter.WriteEndDocument();

                    parsedData.Add(stringWriter.ToString());
                }
                catch (Exception e)
                {
                    LogMetadataError(person.Name, person.Attributes["PublicType"], person.ClassName, person.ID, e.Message);
                }
            }

            // An empty list means no Person was returned or all were skipped. The method never
            // returns null.
            return parsedData;
        }

        #endregion User Member Functions

        #region Group Member Functions

        /// <summary>
        /// Returns one GROUP fragment for each accessible identity group that is not a role.
        /// </summary>
        List<String> GetGroups()
        {
            List<String> parsedData = new List<String>();
            string search = String.Format(CultureInfo.InvariantCulture, "<Templates>{0}</Templates>",
                "<IdentityGroup Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" DisplayName=\"\" GroupType=\"\"/>");
            // The template requests GroupType so the role filter below can read it, and PublicType
            // so the error log can name the group.
            Collection<OMSObject> groups = m_iOMSObject.GetObjects("IdentityGroup", search);

            foreach (OMSObject group in groups)
            {
                try
                {
                    // Skip role groups as it allows us to generate a list of
                    //  unique displaynames to be passed to GetNames() by the
                    //  GARRETRA Roles REST API implementation
                    
                    if (group.Attributes["GroupType"] == "ROLE")
                        continue;
                        
                    // The role check comes before the access check, so role groups are dropped
                    // without being evaluated for access.
                    VersionChecker v = new VersionChecker(group.Name, "Group",
                        group.ID, group.Attributes["UsageVersion"]);

                    if (VersionChecker.eAccess.None == v.AccessAllowed)
                        continue;

                    StringWriter stringWriter        = new System.IO.StringWriter(CultureInfo.InvariantCulture);
                    XmlTextWriter responseWriter     = new XmlTextWriter(stringWriter);
                    responseWriter.Formatting        = Formatting.Indented;

                    // Like users, each group entry carries its own XML declaration.
                    responseWriter.WriteStartDocument();

                    responseWriter.WriteStartElement("GROUP");
                    responseWriter.WriteElementString("Name", group.Name);
                    responseWriter.WriteElementString("DisplayName", group.Attributes["DisplayName"]);
                    responseWriter.WriteElementString("ID", group.ID);
                    responseWriter.WriteElementString("Key", group.ID);
                    responseWriter.WriteElementString("Description", group.Attributes["Desc"]);

                    responseWriter.WriteEndElement();

                    responseWriter.WriteEndDocument();

                    parsedData.Add(stringWriter.ToString());
                }
                catch (Exception e)
                {
                    LogMetadataError(group.Name, group.Attributes["PublicType"], group.ClassName, group.ID, e.Message);
                }
            }
            // Role groups and inaccessible groups leave no entry, so the count can be lower than
            // the number of groups fetched.
            return parsedData;
        }

        #endregion Group Member Functions

        #region OMObjects Implementation

        /// <summary>
        /// This function is the stateful entrance point to GetObjects.
        /// </summary>
        List<String> GetOMObjects( String className, string[] parms )
        {
            // parms[3] is the id looked up in this class's cache, and parms[2] is passed to
            // PopulateFolder. parms must hold at least four entries.
            String id = parms[3];

            // Access the cache object directly to avoid querying empty folders
            Dictionary<string, List<string>> cache = m_Cache[className];
            // On a miss, "/" is populated only for OMFolder. Any other class asking for "/" stays
            // unpopulated and gets null.
            if (!cache.ContainsKey(id))
            {
                if (id == "/") // Get the top node query
                {
                    if (className == "OMFolder")
                    {
                        PopulateRootFolders();
                    }
                }
                else
                {
                    string group = parms[2];

                    // PopulateFolder is expected to fill the same cache. The check that follows
                    // tells whether it did.
                    PopulateFolder(id, group);
                }
            }

            // A second lookup is needed because population may still leave no entry. In that case
            // the caller gets null rather than an empty list.
            if (cache.ContainsKey(id))
            {
                // Returns the cached list itself, so a caller that changes it also changes what
                // later calls return.
                return cache[id];
            }
            return null;
        }

        #endregion OMObjects Implementation

        #region Server Member Functions

        /// <summary>
        /// Returns a SERVER fragment, or null when access is None, no workspace server component is
        /// linked, or the connection has no Domain. A KeyNotFoundException is logged and gives
        /// null. Any other exception is logged and rethrown.
        /// </summary>
        string BuildServer(OMSObject serverContext)
        {
            try
            {
                VersionChecker v = new VersionChecker(serverContext.Name, "Server",
                    serverContext.ID, serverContext.Attributes["UsageVersion"]);

                if (VersionChecker.eAccess.None == v.AccessAllowed)
                    return null;

                StringWriter stringWriter        = new System.IO.StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter responseWriter     = new XmlTextWriter(stringWriter);
                responseWriter.Formatting        = Formatting.Indented;

                responseWriter.WriteStartElement("SERVER");
                responseWriter.WriteElementString("Name", serverContext.Name);
                responseWriter.WriteElementString("Description", serverContext.Attributes["Desc"]);
                responseWriter.WriteElementString("ID", serverContext.ID);
                responseWriter.WriteElementString("ReadOnly",
                    ((VersionChecker.eAccess.Read == v.AccessAllowed) ? true : false).ToString());

                OMSObject workspace = null;
                // The loop does not break. Every workspace match writes a LogicalName, and the
                // last match becomes workspace. The grid test here is case-sensitive, while the
                // workspace test ignores case.
                Collection<OMSObject> associations    = serverContext.Associations["UsingComponents"].Objects;
                foreach (OMSObject association in associations)
                {
                    if (String.Compare(association.Attributes["ClassIdentifier"],
                            c_WorkspaceServerCLSID, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // All the code that consumes this function assumes that this is the
                        // logical server name (Bug 204210)
                        responseWriter.WriteElementString("LogicalName", association.Name);
                        workspace = association;
                    }
                    else if (association.Attributes["ClassIdentifier"] == c_GridServerCLSID)
                    {
                        // A GRID server... set the values to be returned ...
                        responseWriter.WriteElementString("GridDetected", XmlConvert.ToString(true));
                        // Each grid policy element is written only when its extension exists. The
                        // values come from the extension's Value attribute.
                        if (association.Extensions.ContainsKey("EGGridPolicy"))
                        {
                            responseWriter.WriteElementString("EGGridPolicy", association.Extensions["EGGridPolicy"].Attributes["Value"]);
                        }
                        if (association.Extensions.ContainsKey("AMOGridPolicy"))
                        {
                            responseWriter.WriteElementString("AMOGridPolicy", association.Extensions["AMOGridPolicy"].Attributes["Value"]);
                        }
                        if (association.Extensions.ContainsKey("GridInitializationProgram"))
                        {
                            responseWriter.WriteElementString("GridInitializationProgram", association.Extensions["GridInitializationProgram"].Attributes["Value"]);
                        }
                    }
                }

                // Without a workspace, everything written so far, grid details included, is thrown
                // away and the context is treated as not a server.
                if (null == workspace)
                    return null;

                Collection<OMSObject> temp  = workspace.Associations["UsingComponents"].Objects;
                // Only the first component is used. An empty collection throws
                // ArgumentOutOfRangeException, which is not a KeyNotFoundException, so it is
                // logged and rethrown.
                OMSObject serverComponent = temp[0];
                responseWriter.WriteElementString("ServerComponentName", serverComponent.Name);
                // Login mode comes from the workspace association's properties, not from the
                // server component.
                responseWriter.WriteElementString("LoginMode", ExtractLoginMode(workspace));

                Collection<OMSObject> sourceConnections = serverComponent.Associations["SourceConnections"].Objects;
                OMSObject tcpipConnection = sourceConnections[0];

                // Check that the source connections have associated domains.
                // Metadata is corrupted if they don't. Bug 222553
                if (!tcpipConnection.Associations.ContainsKey("Domain"))
                {
                    // Returning null here drops the server without logging.
                    return null;
                }

                // The protocol is always written as IOM. HostName and Port come straight from the
                // first source connection.
                responseWriter.WriteElementString("Protocol", "IOM");
                responseWriter.WriteElementString("HostName", tcpipConnection.Attributes["HostName"]);
                responseWriter.WriteElementString("Port", tcpipConnection.Attributes["Port"]);

                // Domain has already been checked, so what matters here is the count. An empty
                // Domain association omits AuthDomain.
                if (tcpipConnection.Associations.ContainsKey("Domain") &&
                    tcpipConnection.Associations["Domain"].Objects.Count > 0)
                {
                    responseWriter.WriteElementString("AuthDomain", tcpipConnection.Associations["Domain"].Objects[0].Name);
                }

                // Are there server options (eg: startup code etc)?
                if (serverContext.Extensions.ContainsKey("StartupCode"))
                {
                    // The StartupCode extension's Value is sent as Options.
                    responseWriter.WriteElementString("Options", serverContext.Extensions["StartupCode"].Value);
                }

                // Process the various properties of the server component and server context.
                foreach (OMSProperty prop in serverComponent.Properties.Values)
                {
                    // Only three property names are mapped, and others are ignored. If two
                    // properties share a name, both are written as repeated elements.
                    switch (prop.PropertyName)
                    {
                        case "MVSBoundLibrary":
                            responseWriter.WriteElementString("BoundFolderRoots", prop.DefaultValue);
                            break;

                        case "FileNavigation":
                            responseWriter.WriteElementString("FolderRoot", prop.DefaultValue);
                            break;

                        case "Command":
                            responseWriter.WriteElementString("GARRETRACommand", prop.DefaultValue);
                            break;
                    }
                }

                // Now process the connection properties
                tcpipConnection = serverComponent.Associations["SourceConnections"].Objects[0];
                // This iterates the same first source connection that was fetched before, now for
                // its encryption properties.
                foreach (OMSProperty p in tcpipConnection.Properties.Values)
                {
                    switch (p.PropertyName)
                    {
                        case "RequiredEncryptionLevel":
                            responseWriter.WriteElementString("EncryptLevel", p.DefaultValue);
                            break;

                        case "ServerEncryptionAlgorithms":
                            responseWriter.WriteElementString("EncryptAlgorithm", p.DefaultValue);
                            break;
                    }
                }

                responseWriter.WriteEndElement();
                return stringWriter.ToString();
            }
            catch (KeyNotFoundException e)
            {
                // Missing attributes, associations or extensions end up here. The context's full
                // XML is logged and the method falls through to return null.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(String.Format("Skipping Server Name = {0}, ID = {1}. Unexpected metadata in BuildServer\r\nObject XML:\r\n{2}",
                    serverContext.Name, 
                    serverContext.ID, 
                    serverContext.ToXML()),
                    e);
                }
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(
                        String.Format("Exception processing Server Name = {0}, ID = {1}. Exception in BuildServer\r\nObject XML:\r\n{2}",
                        serverContext.Name,
                        serverContext.ID,
                        serverContext.ToXML()),
                        e);
                }
                // Other exceptions are logged with the same detail and then rethrown to the
                // caller.
                throw;
            }
            return null;
        }

        /// <summary>
        /// Builds the XML description of a server context that uses an OLAP server component.
        /// </summary>
        /// <returns>null if it is the wrong server type, is not accessible or its connection has no domain.</returns>
        string BuildOlapServer(OMSObject serverContext)
        {
            // Returns an OLAPServer fragment, with the server's name, ID, version, host, port and
            // login mode.
            try
            {
                // A context with no UsingComponents association is rejected quietly here, before
                // the indexer below could throw and be logged as unexpected metadata.
                if (!serverContext.Associations.ContainsKey("UsingComponents"))
                {
                    return null;
                }
                VersionChecker v = new VersionChecker(serverContext.Name, "OlapServer",
                    serverContext.ID, serverContext.Attributes["UsageVersion"]);
                if (VersionChecker.eAccess.None == v.AccessAllowed)
                {
                    return null;
                }

                StringWriter stringWriter = new System.IO.StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter responseWriter = new XmlTextWriter(stringWriter);
                responseWriter.Formatting = Formatting.Indented;
                responseWriter.WriteStartDocument();
                responseWriter.WriteStartElement("OLAPServer");
                responseWriter.WriteElementString("Name", serverContext.Name);
                responseWriter.WriteElementString("Description", serverContext.Attributes["Desc"]);
                responseWriter.WriteElementString("ID", serverContext.ID);
                responseWriter.WriteElementString("ReadOnly", ((VersionChecker.eAccess.Read == v.AccessAllowed) ? true : false).ToString());
                // SoftwareVersion must be present. If it is missing, the KeyNotFoundException
                // handler logs the context and null is returned.
                responseWriter.WriteElementString("Version", serverContext.Attributes["SoftwareVersion"]);

                OMSObject olapServer = null;
                Collection<OMSObject> associations = serverContext.Associations["UsingComponents"].Objects;
                // Unlike BuildServer, the first OLAP match wins because of the break, and the
                // comparison is case-sensitive.
                foreach (OMSObject association in associations)
                {
                    if (association.Attributes["ClassIdentifier"] == c_OLAPServerCLSID)
                    {
                        responseWriter.WriteElementString("LogicalName", association.Name);
                        olapServer = association;
                        break;
                    }
                }
                if (null == olapServer)
                {
                    return null;
                }

                // The first component of the OLAP server and its first source connection supply
                // the connection details.
                Collection<OMSObject> temp = olapServer.Associations["UsingComponents"].Objects;
                OMSObject serverComponent = temp[0];
                Collection<OMSObject> sourceConnections = serverComponent.Associations["SourceConnections"].Objects;
                OMSObject tcpipConnection = sourceConnections[0];

                // Check that the source connections have associated domains.
                // Metadata is corrupted if they don't. Bug 222553
                if (!tcpipConnection.Associations.ContainsKey("Domain"))
                {
                    return null;
                }

                responseWriter.WriteElementString("HostName", tcpipConnection.Attributes["HostName"]);
                responseWriter.WriteElementString("Port", tcpipConnection.Attributes["Port"]);
                if (tcpipConnection.Associations.ContainsKey("Domain") && tcpipConnection.Associations["Domain"].Objects.Count > 0)
                {
                    responseWriter.WriteElementString("AuthDomain", tcpipConnection.Associations["Domain"].Objects[0].Name);
                }
                // Login mode is computed from the OLAP server association, so its AuthService
                // property decides the value.
                responseWriter.WriteElementString("LoginMode", ExtractLoginMode(olapServer));

                // There is no explicit WriteEndElement. WriteEndDocument closes OLAPServer.
                responseWriter.WriteEndDocument();
                return stringWriter.ToString();
            }
            catch (KeyNotFoundException e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(
                        String.Format("Skipping OlapServer Name = {0}, ID = {1}. Unexpected metadata in BuildOlapServer\r\nObject XML:\r\n{2}", 
                        serverContext.Name,
                        serverContext.ID,
                        serverContext.ToXML()),
                        e);
                }
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(
                        String.Format("Exception processing OlapServer Name = {0}, ID = {1}. Exception in BuildOlapServer\r\nObject XML:\r\n{2}",
                        serverContext.Name,
                        serverContext.ID,
                        serverContext.ToXML()),
                        e);
                }
                throw;
            }
            return null;
        }

        /// <summary>
        /// Static, so it cannot use instance state such as m_AuthType. That is why LoginMode is
        /// fixed at Cache instead of coming from ExtractLoginMode.
        /// </summary>
        static string BuildStoredProcessServer(OMSObject serverContext)
        {
            try
            {
                // Missing UsingComponents returns null without logging, as in BuildOlapServer.
                if (!serverContext.Associations.ContainsKey("UsingComponents"))
                {
                    return null;
                }
                VersionChecker v = new VersionChecker(serverContext.Name, "Server",
                    serverContext.ID, serverContext.Attributes["UsageVersion"]);
                if (VersionChecker.eAccess.None == v.AccessAllowed)
                {
                    return null;
                }

                StringWriter stringWriter = new System.IO.StringWriter(CultureInfo.InvariantCulture);
                XmlTextWriter responseWriter = new XmlTextWriter(stringWriter);
                responseWriter.Formatting = Formatting.Indented;

                // No XML declaration is written. The Name, ID and Description inside describe the
                // stored process server component, not the context.
                responseWriter.WriteStartElement("StoredProcessServer");

                OMSObject storedProcess = null;
                Collection<OMSObject> associations = serverContext.Associations["UsingComponents"].Objects;

                foreach (OMSObject association in associations)
                {
                    // The class identifier comparison ignores case, and the first match ends the
                    // scan.
                    if (String.Compare(association.Attributes["ClassIdentifier"],
                                       c_SPServerCLSID, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        responseWriter.WriteElementString("Name", association.Attributes["Name"]);
                        responseWriter.WriteElementString("ID", association.Attributes["Id"]);
                        responseWriter.WriteElementString("Description", association.Attributes["Desc"]);
                        storedProcess = association;
                        break;
                    }
                }
                if (null == storedProcess)
                {
                    return null;
                }

                // The first component and its first source connection are used. An empty
                // collection throws ArgumentOutOfRangeException, which is logged and rethrown.
                Collection<OMSObject> temp = storedProcess.Associations["UsingComponents"].Objects;
                OMSObject serverComponent = temp[0];

                responseWriter.WriteElementString("ServerComponentName", serverComponent.Name);

                // Now process the connection properties
                Collection<OMSObject> sourceConnections = serverComponent.Associations["SourceConnections"].Objects;
                OMSObject tcpipConnection = sourceConnections[0];

                responseWriter.WriteElementString("HostName", tcpipConnection.Attributes["HostName"]);
                responseWriter.WriteElementString("Port", tcpipConnection.Attributes["Port"]);
                // The login mode is always written as Cache for this server type.
                responseWriter.WriteElementString("LoginMode", "Cache");

                foreach (OMSProperty p in tcpipConnection.Properties.Values)
                {
                    switch (p.PropertyName)
                    {
                        case "RequiredEncryptionLevel":
                            responseWriter.WriteElementString("EncryptLevel", p.DefaultValue);
                            break;

                        case "ServerEncryptionAlgorithms":
                            responseWriter.WriteElementString("EncryptAlgorithm", p.DefaultValue);
                            break;
                    }
                }
                // There is no early Domain check here. A missing or empty Domain simply omits
                // AuthDomain and the server is still returned.
                if (tcpipConnection.Associations.ContainsKey("Domain") &&
                    tcpipConnection.Associations["Domain"].Objects.Count > 0)
                {
                    responseWriter.WriteElementString("AuthDomain", tcpipConnection.Associations["Domain"].Objects[0].Name);
                }

                responseWriter.WriteEndElement();
                return stringWriter.ToString();
            }
            catch (KeyNotFoundException e)
            {
                // Only this exception type is swallowed and turned into a null result. Everything
                // else is rethrown.
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(
                        String.Format("Skipping StoredProcessServer Name = {0}, ID = {1}. Unexpected metadata in BuildStoredProcessServer\r\nObject XML:\r\n{2}",
                        serverContext.Name,
                        serverContext.ID,
                        serverContext.ToXML()),
                        e);
                }
            }
            catch (Exception e)
            {
                if (s_Logger.IsErrorEnabled)
                {
                    s_Logger.Error(
                        String.Format("Exception processing StoredProcessServer Name = {0}, ID = {1}. Exception in BuildStoredProcessServer\r\nObject XML:\r\n{2}",
                        serverContext.Name,
                        serverContext.ID,
                        serverContext.ToXML()),
                        e);
                }
                throw;
            }
            return null;
        }

        /// <summary>
        /// Maps the AuthService property's default value, ignoring case, to a login mode. Anything
        /// unmatched, or no AuthService at all, gives Cache.
        /// </summary>
        string ExtractLoginMode(OMSObject logicalServer)
        {
            if (logicalServer.Properties.ContainsKey("AuthService"))
            {
                switch (logicalServer.Properties["AuthService"].DefaultValue.ToUpperInvariant())
                {
                    case "NONE": return "None";
                    case "METADATA": return "OTP";
                    case "PROMPT": return "Prompt";
                    // HOST gives IWA only when this provider authenticates with IWA and the server
                    // defines a SecurityPackage property. For example, "host" without
                    // SecurityPackage gives Cache.
                    case "HOST":
                        {
                            if (eAuthType.IWA == m_AuthType && 
                                logicalServer.Properties.ContainsKey("SecurityPackage"))
                            {
                                return "IWA";
                            }
                            break;
                        }
                    default: { break; }
                }
            }
            return "Cache";
        }

        #endregion Server Member Functions

        #region IOMSObject Member Functions

        /// <summary>
        /// Fetches the raw metadata for the class and builds one OMSObject for each child of the
        /// document's last top-level node.
        /// </summary>
        Collection<OMSObject> IOMSObject.GetObjects(string className, string options)
        {
            string metadata = GetMetadataObjects(className, options);
            Collection<OMSObject> objects = new Collection<OMSObject>();

            XmlDocument x = new XmlDocument();
            x.LoadXml(metadata);

            foreach (XmlNode xn in x.LastChild.ChildNodes)
            {
                // An object with an empty Name is logged with its Id and left out, so every object
                // returned has a name.
                if (String.IsNullOrEmpty(xn.Attributes["Name"].Value))
                {
                    LogMetadataError(null, null, className, xn.Attributes["Id"].Value, "Nameless object found and will not be processed further");
                    continue;
                }

                OMSObject obj = new OMSObject(xn);
                objects.Add(obj);
            }
            return objects;
        }

        OMSObject IOMSObject.GetObject(string className, string id, string miniTemplate, string options)
        {
            // The request is a single element of the class, carrying the Id and wrapping the mini
            // template, which selects what comes back.
            string search = String.Format(CultureInfo.InvariantCulture, "<{0} Id=\"{1}\">{2}</{0}>", className, id, miniTemplate);

            string metadata = this.GetMetadata(search, options);

            OMSObject obj = null;

            XmlDocument x = new XmlDocument();
            x.LoadXml(metadata);

            // obj stays null when the response has no nodes, so callers must check for null.
            if (null != x.LastChild)
            {
                obj = new OMSObject(x.LastChild);
            }
            return obj;
        }

        string IOMSObject.AddObject(string inXML, string options)
        {
            // Without a repository id, objects are added to m_FoundationID.
            return AddMetadata(m_FoundationID, inXML, options);
        }

        string IOMSObject.AddObject(string repID, string inXML, string options)
        {
            return AddMetadata(repID, inXML, options);
        }

        /// <summary>
        /// Before applying inXML, detaches every association, property and extension from
        /// oldObject, one UpdateMetadata call each. Properties are also deleted, while extensions
        /// are only detached. For example, three associated objects, two properties and one
        /// extension give 3 + 2×2 + 1 = 7 calls before the final update. Each call here passes an
        /// empty options string.
        /// </summary>
        void IOMSObject.UpdateObject(OMSObject oldObject, string inXML, string options)
        {
            if (null != oldObject)
            {
                // Remove Associations
                string temp;
                foreach (OMSAssociation assoc in oldObject.Associations.Values)
                {
                    foreach (OMSObject obj in assoc.Objects)
                    {
                        // The request names the old object and holds an association element with
                        // Function="Remove" listing the single object to detach.
                        temp = String.Format(CultureInfo.InvariantCulture, "<{0} id=\"{1}\"><{2} Function=\"Remove\"><{3} id=\"{4}\"/></{2}></{0}>", oldObject.ClassName, oldObject.ID, assoc.Name, obj.ClassName, obj.ID);
                        this.UpdateMetadata(temp, "");
                    }
                }
    
                // Remove Properties
                foreach (OMSProperty prop in oldObject.Properties.Values)
                {
                    temp = String.Format(CultureInfo.InvariantCulture, "<{0} id=\"{1}\"><{2} Function=\"Remove\"><{3} id=\"{4}\"/></{2}></{0}>", oldObject.ClassName, oldObject.ID, "Properties", prop.ClassName, prop.ID);
                    this.UpdateMetadata(temp, "");
    
                    // After being detached, the property object itself is deleted by Id.
                    temp = String.Format(CultureInfo.InvariantCulture, "<{0} Id=\"{1}\"/>", prop.ClassName, prop.ID);
                    this.DeleteMetadata(temp, "");
                }
    
                // Remove Extensions
                foreach (OMSExtension ext in oldObject.Extensions.Values)
                {
                    temp = String.Format(CultureInfo.InvariantCulture, "<{0} id=\"{1}\"><{2} Function=\"Remove\"><{3} id=\"{4}\"/></{2}></{0}>", oldObject.ClassName, oldObject.ID, "Extensions", ext.ClassName, ext.ID);
                    this.UpdateMetadata(temp, "");
                }
            }
            // Runs even when oldObject is null. In that case inXML is applied with nothing removed
            // first.
            this.UpdateMetadata(inXML, "");
        }

        void IOMSObject.DeleteObject(string className, string id, string options)
        {
            // Deletion needs only the class name and Id.
            string inXML = String.Format(CultureInfo.InvariantCulture, "<{0} Id=\"{1}\"/>", className, id);
            this.DeleteMetadata(inXML, options);
        }

        #endregion IOMSObject Member Functions

        /// <summary>
        /// Returns the raw metadata text for the request. On failure it restores the connection and
        /// retries, or throws a MetadataException.
        /// </summary>
        public string GetMetadata(string inXML, string options)
        {
            string rawMetadata = null;
            string errorMetadata = null;

            try
            {
                // c_OMSFlags and the options string are forwarded with the request. The response
                // arrives through rawMetadata.
                m_iOMI.GetMetadata(inXML, out rawMetadata, "GARRETRA", c_OMSFlags, options);
            }
            catch (System.Exception e)
            {
                // When NeedRestore accepts the error, the connection is restored and the call
                // repeats by calling itself. Each attempt runs its own finally block, so the
                // failed attempt is traced too, with a null response.
                if (this.NeedRestore(e))
                {
                    this.Restore();
                    return this.GetMetadata(inXML, options);
                }
                // Other failures are wrapped with the ProviderCall code, passed to
                // DumpConnectionInfo, and given the request and options in Data before being
                // thrown.
                MetadataException me = new MetadataException(eErrorCode.ProviderCall, "Call to GetMetadata failed", e);
                DumpConnectionInfo(me);
                me.Data["inXML"] = inXML;
                me.Data["options"] = options;
                throw me;
            }
            finally
            {
                // Tracing runs in finally, so successful calls, retried calls and failed calls all
                // reach MetadataCall when m_fTrace is set.
                if (this.m_fTrace)
                {
                    this.m_Trace.MetadataCall("GetMetadata", inXML, options, rawMetadata, errorMetadata);
                }
            }
            return rawMetadata;
        }
    }
}
