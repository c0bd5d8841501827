/*
 * Reads configuration values and web application URLs from the metadata repository. Each method
 * builds an XMLSelect search followed by a Templates block, passes it with an object type name to
 * GetObjects, and walks the returned OMSObject graph through Associations, Attributes and
 * slash-separated GetAttributeFromPath expressions. Most property lookups read
 * "PropertySets/<set>/SetProperties/<name>/DefaultValue" from the first matching component. The
 * directive and URL methods also read the uri property of the "Directive" set on
 * ServiceComponents. Among these methods only GetWIPConfigurationProperty keeps state, filling
 * m_WIPConfigurationProperties once and answering later calls from it; the enum overloads map
 * through s_DirectiveNames to the string overloads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml.Linq;

using log4net;
using GARRETRA.EC.Utilities;
using System.Collections.Specialized;


namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Implements metadata provider pattern for OMS
    /// </summary>
    public sealed partial class OMSProvider : Provider, IOMSObject
    {
        #region IOMSObject Members
        /// <summary>
        /// Find software component using the supplied name and attempt to retrieve
        /// the specified property.
        /// </summary>
        /// <param name="softwareComponentName">The name of the SoftwareComponent to 
        /// search for in the metadata repository.</param>
        /// <param name="propertyName">The name of the property to retrieve from the 
        /// SoftwareComponent.</param>
        /// <returns>Returns the value of the specifed property from the specified
        /// SoftwareComponents.</returns>
        public string GetPropertyFromSoftwareComponent(string softwareComponentName, string propertyName)
        {
            // Whitespace-only names are rejected as well as null and empty ones. The exception
            // type is ArgumentOutOfRangeException, not ArgumentNullException, so a caller that
            // catches by type must expect it even for a null argument.
            if( string.IsNullOrWhiteSpace(softwareComponentName) == true )
            {
                throw new ArgumentOutOfRangeException("softwareComponentName", "Software component cannot be null or empty.");
            }
            // Both checks run before the debug log and before any repository call, so invalid
            // input never reaches GetObjects.
            if(string.IsNullOrWhiteSpace(propertyName) == true )
            {
                throw new ArgumentOutOfRangeException("propertyName", "Property name cannot be null or empty.");
            }
            // The name and property are concatenated into the message unconditionally, so the
            // string is built even when debug logging is off.
            s_Logger.Debug("Entered GetPropertyFromSoftwareComponent(componentName=" + softwareComponentName + ", propertyName=" + propertyName + ").");

            // The component name is placed between single quotes in a "contains" search on Name,
            // so "Report" also matches "Report Server". The template gives SoftwareComponent a
            // PropertySets association, PropertySet a SetProperties association and Property a
            // DefaultValue attribute, which are the same steps the path at the end of this method
            // walks.
            string tpl =
                "<XMLSelect search=\"@Name contains '" + softwareComponentName + "'\"/>"
                + "<Templates><ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <PropertySets/> <Trees/></ServiceComponent><PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent><TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection><AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>"
                + "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\" SpecVersion=\"\" >"
                + "	<SoftwareTrees/>"
                + "	<Properties/>"
                + " 	<PropertySets/>"
                + "	<PropertyGroups/>"
                + "	<DeployedComponents/>"
                + "</SoftwareComponent>"
                + "<PropertyGroup Name=\"\">"
                + "	<GroupedProperties/>"
                + "</PropertyGroup>"
                + "<PropertySet Name=\"\">"
                + "	<SetProperties/>"
                + "</PropertySet>"
                + "<Tree Name=\"\">"
                + "	<SoftwareComponents/>"
                + "	<Members/>"
                + "</Tree>"
                + "</Templates>";

            // The type argument is SoftwareComponent, although the template also lists
            // ServiceComponent, DeployedComponent, TCPIPConnection and other types.
            Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("SoftwareComponent", tpl);
            if(lstObjects.Count > 0 )
            {
                // A substring search can return several components, and the order of the returned
                // collection decides which one is used. The ambiguity is recorded only at debug
                // level.
                if( lstObjects.Count > 1 )
                {
                    s_Logger.Debug("Retrieved more than one software component for " + softwareComponentName + ". Using first one.");
                }
                // For propertyName "port" the path is "PropertySets/Application
                // Configuration/SetProperties/port/DefaultValue". Whatever GetAttributeFromPath
                // returns is passed back unchanged.
                return lstObjects[ 0 ].GetAttributeFromPath(
                        "PropertySets/Application Configuration/SetProperties/" + propertyName + "/DefaultValue");
            }
            // null here means no component matched, as opposed to the exceptions thrown above for
            // invalid arguments.
            return null;
        }

        /// <summary>
        /// Retrieve Web Infrastructure Platform configuration property.
        /// </summary>
        /// <param name="propertyName">The name of the configuraiton property to retrieve.</param>
        public string GetWIPConfigurationProperty(string propertyName)
        {
            // Loading runs only while the cache is null and the provider is connected. When
            // disconnected, the cache stays null, the final lookup returns null, and the next call
            // tries again. The dictionary is assigned before the query, so after any return or
            // exception further down it is already non-null. Later calls then skip loading and
            // answer from whatever it holds.
            if (m_WIPConfigurationProperties == null && IsConnected == true )
            {
                // StringDictionary treats keys case-insensitively. As a result, "Port" and "port"
                // in the note text count as the same key, and a lookup for "PORT" finds either
                // one.
                m_WIPConfigurationProperties = new StringDictionary();

                // Retrieve Web Infrastructure Platform
                string tpl =
                      "<XMLSelect search=\"@ClassIdentifier contains 'webinfpltfm'\"/>"
                      + "<Templates>"
                      + "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">"
                      + "   <Notes/>"
                      + "</SoftwareComponent>"
                      + "<TextStore Name=\"\" PublicType=\"\" UsageVersion=\"\" StoredText=\"\"/>"
                      + "</Templates>";
                // The search matches on ClassIdentifier containing 'webinfpltfm'. The template
                // requests the Notes association and TextStore objects with StoredText, which are
                // what the loop below reads.
                Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("SoftwareComponent", tpl);
                // With no match the cache stays empty, and because it is no longer null it is
                // never reloaded; this call and every later one return null.
                if (lstObjects.Count > 0)
                {
                    // Only the first component is used when the substring search returns several.
                    if (lstObjects.Count > 1)
                    {
                        s_Logger.Debug("Retrieved more than one software component for Web Infrastructure Platform. Using first one.");
                    }

                    // Only this component's notes are examined; any other matches are ignored.
                    OMSObject softwareComponent = lstObjects[0];

                    // This return leaves the empty cache in place, so every later call also
                    // returns null without querying again.
                    if (!softwareComponent.Associations.ContainsKey("Notes"))
                    {
                        s_Logger.Debug("Did not locate Notes association on Web Infrastructure Platform SoftwareComponent.");
                        return null;
                    }

                    // Look into notes.

                    try
                    {
                        // All notes are scanned, and each one named "Public Configuration
                        // Properties" feeds the same dictionary. A key that appears in two such
                        // notes is logged as a duplicate, and the value from the note seen first
                        // is kept.
                        foreach (OMSObject objNote in softwareComponent.Associations["Notes"].Objects)
                        {
                            // This is an exact, case-sensitive string comparison against the note
                            // name.
                            if (objNote.Name == "Public Configuration Properties")
                            {
                                // A matching note without StoredText ends the call with null, even
                                // if an earlier matching note already added keys. Those keys stay
                                // cached for later calls.
                                if (!objNote.Attributes.ContainsKey("StoredText"))
                                {
                                    s_Logger.Debug("Did not locate StoredText attribute on Public Configuraiton Properties note object.");
                                    return null;
                                }

                                // The whole stored text is expected as one block of key=value
                                // lines.
                                string strProperties = objNote.Attributes["StoredText"];

                                // The text is split only on '\n', and neither keys nor values are
                                // trimmed. A line "a = 1" therefore stores key "a " with value "
                                // 1", and a lookup for "a" does not find it.
                                string[] propertyLines = strProperties.Split('\n');
                                foreach (string line in propertyLines)
                                {
                                    // Empty and whitespace-only lines are skipped and produce no
                                    // entry.
                                    if(string.IsNullOrWhiteSpace(line) == false )
                                    {
                                        string[] keyAndValue = line.Split(new[] { '=' }, 2);
                                        // The first occurrence of a key wins, and later ones only
                                        // produce an error log. Because the comparison ignores
                                        // case, "Port=1" followed by "port=2" keeps 1.
                                        if( m_WIPConfigurationProperties.ContainsKey(keyAndValue[0]) == false )
                                        {
                                            // A line without '=', such as "flag", is stored with
                                            // an empty string. A lookup for it then returns ""
                                            // rather than null, which lets callers tell "present
                                            // but empty" from "absent".
                                            m_WIPConfigurationProperties.Add(keyAndValue[ 0 ], keyAndValue.Length > 1 ? keyAndValue[ 1 ] : string.Empty);
                                        }
                                        else
                                        {
                                            // Duplicates are logged but do not stop parsing of the
                                            // remaining lines.
                                            s_Logger.Error("Key found twice in Public Configuration Properties. Key name = " + keyAndValue[ 0 ]);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch( Exception ex )
                    {
                        // The bare throw rethrows the original exception with its stack trace
                        // intact. Entries added before the failure remain in the cache and are
                        // served by later calls.
                        s_Logger.Error("Error while processing WIP Public Configuration Properties.", ex);
                        throw;
                    }
                }
            }
            // The null check covers the disconnected case, where loading never ran. The lookup
            // ignores case, like the keys.
            if( m_WIPConfigurationProperties != null && m_WIPConfigurationProperties.ContainsKey( propertyName ) == true )
            {
                // The returned value is the text after the first '=' on the note line, or "" if
                // that line had none.
                return m_WIPConfigurationProperties[ propertyName ];
            }
            // null covers four cases: the key is absent, the provider was disconnected on every
            // call so far, no component was found, or loading stopped early.
            return null;
        }

        /// <summary>
        /// This works like GetPropertyFromSoftwareComponent but with a fixed component name, no
        /// argument checks and no logging, and several matches silently resolve to the first. A
        /// null propertyName is concatenated as an empty string, giving the path
        /// "…/SetProperties//DefaultValue".
        /// </summary>
        public string GetGARRETRAApplicationInfrastructureProperty(string propertyName)
        {
            // The Name search uses a fixed "contains" literal. The template is
            // character-for-character the one used in GetPropertyFromSoftwareComponent.
            string tpl =
                "<XMLSelect search=\"@Name contains 'GARRETRA Application Infrastructure'\"/>"
                + "<Templates><ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <PropertySets/> <Trees/></ServiceComponent><PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent><TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection><AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>"
                + "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\" SpecVersion=\"\" >"
                + "	<SoftwareTrees/>"
                + "	<Properties/>"
                + " 	<PropertySets/>"
                + "	<PropertyGroups/>"
                + "	<DeployedComponents/>"
                + "</SoftwareComponent>"
                + "<PropertyGroup Name=\"\">"
                + "	<GroupedProperties/>"
                + "</PropertyGroup>"
                + "<PropertySet Name=\"\">"
                + "	<SetProperties/>"
                + "</PropertySet>"
                + "<Tree Name=\"\">"
                + "	<SoftwareComponents/>"
                + "	<Members/>"
                + "</Tree>"
                + "</Templates>";

            // The query targets the SoftwareComponent type, as in the other single-property
            // lookups.
            Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("SoftwareComponent", tpl);
            // An empty result falls through to null without any log entry.
            if( lstObjects.Count > 0 )
            {
                // The same "Application Configuration" property set path is read from the first
                // match only.
                return lstObjects[ 0 ].GetAttributeFromPath(
                        "PropertySets/Application Configuration/SetProperties/" + propertyName + "/DefaultValue");
            }
            // null means no component matched the fixed name.
            return null;
        }

        /// <summary>
        /// This reads one property from the "Application Configuration" set of the component whose
        /// ClassIdentifier equals 'vacommon'. It logs each step and returns null when the component
        /// is missing.
        /// </summary>
        public string GetVAConfigurationProperty(string configurationPropertyName)
        {
            // DebugFormat defers formatting until debug logging is enabled.
            s_Logger.DebugFormat("GetVAConfigurationProperty({0}) called", configurationPropertyName);

            // Unlike the substring searches elsewhere, this search uses a bracketed predicate with
            // '=' on ClassIdentifier. The long template string is inserted at {0} inside the
            // Templates element. The template itself is an argument, not part of the format
            // string, so the braces rule applies only to the short pattern.
            string xmlTpl = string.Format(CultureInfo.InvariantCulture,
                                          "<XMLSELECT Search = \"SoftwareComponent[@ClassIdentifier='vacommon']\"/>" +
                                              "<Templates>{0}</Templates>",
                                          "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">"+
                                          "	<SoftwareTrees/>"+
                                          "	<Properties/>"+
                                          "	<PropertyGroups/>"+
                                          "   <PropertySets/>"+
                                          "	<DeployedComponents/>" +
                                          "</SoftwareComponent>" +
                                          "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                                          "	<ParentTree/>" +
                                          "	<Documents/>" +
                                          "	<Keywords/>" +
                                          "</Tree>" +
                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" " +
                                          "  UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
                                          "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                          "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                                          "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
                                          "<ServerContext Name=\"\"/>" +
                                          "<ServerComponent Name=\"\"/>" +
                                          "<LogicalServer Name=\"\"><UsedByComponents/></LogicalServer>" +
                                          "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<DeployedComponents/>" +
                                          "</GARRETRALibrary>" +
                                          "<ClassifierMap Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" UsageVersion=\"\" IsHidden=\"\" PublicType=\"\">" +
                                          "	<TransformationSources/>" +
                                          "	<ComputeLocations/>" +
                                          "	<Extensions/>" +
                                          "	<ClassifierTargets/>" +
                                          "	<Trees/>" +
                                          "	<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                                          "</ClassifierMap>" +
                                          "<TextStore Name=\"\" StoredText=\"\"/>" +
                                          "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<TransformationSources/> <ResponsibleParties/>" +
                                          "	<Trees/>" +
                                          "	<Keywords/>" +
                                          "	<Properties/>" +
                                          "	<ExternalIdentities/>" +
                                          "</Transformation>" +
                                          "	<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<Keyword Name=\"\"/>" +
                                          "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">" +
                                          "    <Trees/>" +
                                          "</Report>" +
                                          "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<TablePackage/>" +
                                          "	<Keywords/> <Trees/>" +
                                          "</PhysicalTable>" +
                                          "<DatabaseSchema Name=\"\" SchemaName=\"\">" +
                                          "    <UsedByPackages/>" +
                                          "</DatabaseSchema>" +
                                          "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<AssociatedOLAPSchema/> <Dimensions/>" +
                                          "	<Keywords/> <Trees/>" +
                                          "</Cube>" +
                                          "<Dimension Name=\"\" DimensionType=\"\">" +
                                          "   <Levels/>" +
                                          "</Dimension>" +
                                          "<SharedDimension Name=\"\" DimensionType=\"\">" +
                                          "   <Levels/>" +
                                          "</SharedDimension>" +
                                          "<Level Name=\"\" LevelType=\"\" />" +
                                          "<OLAPSchema Name=\"\" PublicType=\"\">" +
                                          "	<DeployedComponents/>" +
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
                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
                                          "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                          "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<PrimaryType PublicType=\"\"/>" +
                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
                                          "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                          "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                                          "<PropertyGroup Name=\"\">" +
                                          "	<Properties/>" +
                                          "</PropertyGroup>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                                          "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent>" +
                                          "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection>" +
                                          "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>");

            // The query asks for SoftwareComponent objects, matching the type named in the search
            // predicate.
            Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("SoftwareComponent", xmlTpl);
            // A count below one is the only case that returns without calling
            // GetAttributeFromPath.
            if(lstObjects.Count < 1 )
            {
                // The miss is logged at debug level only, so callers must handle the null
                // themselves.
                s_Logger.Debug("Did not find the Visual Analytics SoftwareComponent. Returning null.");
                // null here means the component is absent, while a null from the else branch means
                // the component exists but the property path resolved to null.
                return null;
            }
            else
            {
                // Several components with the same ClassIdentifier produce an info-level message
                // instead of a debug one.
                if( lstObjects.Count > 1 )
                {
                    // The count is logged so duplicate components can be spotted in the logs.
                    s_Logger.InfoFormat("{0} instances of vacommon softwarecomponent found. Using first one found.", lstObjects.Count );
                }
                // The first element in the returned order is the one used.
                OMSObject vaSoftwareComponent = lstObjects[0];
                // The exact path is logged before the lookup so a failing path can be matched
                // against the repository contents.
                s_Logger.DebugFormat("Calling GetAttributeFromPath for 'PropertySets/Application Configuration/SetProperties/{0}/DefaultValue'", configurationPropertyName);
                // For configurationPropertyName "timeout" the path is "PropertySets/Application
                // Configuration/SetProperties/timeout/DefaultValue".
                string retVal = vaSoftwareComponent.GetAttributeFromPath(
                        "PropertySets/Application Configuration/SetProperties/" + configurationPropertyName + "/DefaultValue");
                // A null result is logged as the literal "<null>" so it can be told apart from an
                // empty string value.
                s_Logger.DebugFormat("Property value is: {0}", retVal == null ? "<null>" : retVal);
                // The value is returned exactly as the path lookup produced it.
                return retVal;
            }


        }

        /// <summary>
        /// Returns the directive URIs available in the metadata
        /// </summary>
        /// <returns>Returns a list of URIs for available directives</returns>
        public ReadOnlyCollection<string> GetDirectiveURIs(string directiveName)
        {
            // Results are collected in a mutable list and exposed only as a read-only wrapper.
            List<string> tmpDirectiveList = new List<string>();

            // Everything, including building the template and the GetObjects call, is inside the
            // try, so any failure surfaces as MetadataException.
            try
            {
                // directiveName is placed into a "contains" search on Name, so one name can match
                // several service components.
                string tpl =
                    "<XMLSelect search=\"@Name contains '" + directiveName + "'\"/>"
                    + "<Templates><ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <PropertySets/> <Trees/></ServiceComponent><PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent><TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection><AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>"
                    + "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\" SpecVersion=\"\" >"
                    + "	<SoftwareTrees/>"
                    + "	<Properties/>"
                    + " 	<PropertySets/>"
                    + "	<PropertyGroups/>"
                    + "	<DeployedComponents/>"
                    + "</SoftwareComponent>"
                    + "<PropertyGroup Name=\"\">"
                    + "	<GroupedProperties/>"
                    + "</PropertyGroup>"
                    + "<PropertySet Name=\"\">"
                    + "	<SetProperties/>"
                    + "</PropertySet>"
                    + "<Tree Name=\"\">"
                    + "	<SoftwareComponents/>"
                    + "	<Members/>"
                    + "</Tree>"
                    + "</Templates>";

                // Unlike the property lookups, this queries the ServiceComponent type.
                Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("ServiceComponent", tpl);
                // Return an empty list. Error when there are less than 1 to clean exit.
                if (lstObjects.Count < 1)
                {
                    // No match gives an empty read-only list, not null and not an exception.
                    return tmpDirectiveList.AsReadOnly();
                }

                // Each matching service component adds exactly one entry, in result order. For
                // example, three matches give three URIs.
                foreach (OMSObject serviceComponent in lstObjects)
                {
                    // The uri property comes from the "Directive" property set, not from
                    // "Application Configuration".
                    String strURI = serviceComponent.GetAttributeFromPath(
                        "PropertySets/Directive/SetProperties/uri/DefaultValue");

                    // The value is added without checks, so the list can hold null or empty
                    // entries for components that lack the property.
                    tmpDirectiveList.Add(strURI);
                }
            }
            catch (Exception ex)
            {
                // Every exception is wrapped with eErrorCode.XMLParse and the same message,
                // whatever its real cause. The original exception is kept as the inner exception.
                throw new MetadataException(eErrorCode.XMLParse, "Error parsing BI Web Application Directives", ex);
            }

            // Reached only after the loop has run over a non-empty result.
            return tmpDirectiveList.AsReadOnly();
        }

        /// <summary>
        /// Returns the URI of the given software component.
        /// </summary>
        /// <param name="softwareComponent">Search for the given sofware component</param>
        /// <param name="fLooseSearch">When true, look for all software components matching the supplied string
        /// using "contains"</param>
        /// <returns>Returns a URI.</returns>
        public Uri GetSoftwareComponentURI(string softwareComponent, bool fLooseSearch)
        {
            // Empty as well as null raises ArgumentNullException, but a whitespace-only name
            // passes and is searched as given.
            if (string.IsNullOrEmpty(softwareComponent))
                throw new ArgumentNullException("softwareComponent");

            // fLooseSearch inserts ':' or nothing between @Name and the quoted value. For
            // "Portal", true gives SoftwareComponent[@Name:'Portal'] and false gives
            // SoftwareComponent[@Name='Portal']. The name is an argument, not part of the format
            // pattern, so braces in it do not break string.Format.
            string xmlTpl = string.Format(CultureInfo.InvariantCulture,
                                          "<XMLSELECT Search = \"SoftwareComponent[@Name={0}'{1}']\"/>" +
                                              "<Templates>{2}</Templates>",
                                          fLooseSearch ? ":" : "",
                                          softwareComponent,
                                          "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">"+
                                          "	<SoftwareTrees/>"+
                                          "	<Properties/>"+
                                          "	<PropertyGroups/>"+
                                          "   <PropertySets/>"+
                                          "	<DeployedComponents/>" +
                                          "</SoftwareComponent>" +
                                          "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                                          "	<ParentTree/>" +
                                          "	<Documents/>" +
                                          "	<Keywords/>" +
                                          "</Tree>" +
                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" " +
                                          "  UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
                                          "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                          "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                                          "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>" +
                                          "<ServerContext Name=\"\"/>" +
                                          "<ServerComponent Name=\"\"/>" +
                                          "<LogicalServer Name=\"\"><UsedByComponents/></LogicalServer>" +
                                          "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<DeployedComponents/>" +
                                          "</GARRETRALibrary>" +
                                          "<ClassifierMap Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" UsageVersion=\"\" IsHidden=\"\" PublicType=\"\">" +
                                          "	<TransformationSources/>" +
                                          "	<ComputeLocations/>" +
                                          "	<Extensions/>" +
                                          "	<ClassifierTargets/>" +
                                          "	<Trees/>" +
                                          "	<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                                          "</ClassifierMap>" +
                                          "<TextStore Name=\"\" StoredText=\"\"/>" +
                                          "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<TransformationSources/> <ResponsibleParties/>" +
                                          "	<Trees/>" +
                                          "	<Keywords/>" +
                                          "	<Properties/>" +
                                          "	<ExternalIdentities/>" +
                                          "</Transformation>" +
                                          "	<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<Keyword Name=\"\"/>" +
                                          "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">" +
                                          "    <Trees/>" +
                                          "</Report>" +
                                          "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<TablePackage/>" +
                                          "	<Keywords/> <Trees/>" +
                                          "</PhysicalTable>" +
                                          "<DatabaseSchema Name=\"\" SchemaName=\"\">" +
                                          "    <UsedByPackages/>" +
                                          "</DatabaseSchema>" +
                                          "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "	<AssociatedOLAPSchema/> <Dimensions/>" +
                                          "	<Keywords/> <Trees/>" +
                                          "</Cube>" +
                                          "<Dimension Name=\"\" DimensionType=\"\">" +
                                          "   <Levels/>" +
                                          "</Dimension>" +
                                          "<SharedDimension Name=\"\" DimensionType=\"\">" +
                                          "   <Levels/>" +
                                          "</SharedDimension>" +
                                          "<Level Name=\"\" LevelType=\"\" />" +
                                          "<OLAPSchema Name=\"\" PublicType=\"\">" +
                                          "	<DeployedComponents/>" +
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
                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
                                          "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                          "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<PrimaryType PublicType=\"\"/>" +
                                          "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"> <Notes/> <Keywords/> <ExternalIdentities/></Document>" +
                                          "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                          "<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                                          "<PropertyGroup Name=\"\">" +
                                          "	<Properties/>" +
                                          "</PropertyGroup>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>" +
                                          "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent>" +
                                          "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection>" +
                                          "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                          "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>");

            // The query is for the SoftwareComponent type with the search built above.
            Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("SoftwareComponent", xmlTpl);
            // Only exactly one match produces a Uri. Zero or several matches return null, so a
            // loose search that hits two components yields null rather than the first.
            if (lstObjects.Count == 1)
            {
                // The single match is the one whose URL is built.
                OMSObject omsObj = lstObjects[0];
                // The Uri(string) constructor throws UriFormatException if the built string is not
                // an absolute URI. This exception is not caught here.
                return new Uri(UrlFromSoftwareComponent(omsObj));
            }

            // null covers both no match and an ambiguous match.
            return null;
        }

        /// <summary>
        /// Generates the URLs for a given web application 
        /// </summary>
        /// <param name="webApp">Web Application for which to generate URLs</param>
        /// <param name="appendURIProperty">Appends the URI property at the end of the generated URI.</param>
        /// <returns>Returns the list of sanitized URLs for the given application</returns>
        public ReadOnlyCollection<string> URLsForWebApplication(eWebApplication webApp, bool appendURIProperty = true)
        {
            // The enum is mapped to a service component name through s_DirectiveNames and passed
            // on with appendURIProperty, which defaults to true.
            return (URLsForWebApplication(s_DirectiveNames[webApp], appendURIProperty));
        }

        /// <summary>
        /// Returns URLs for given service component.
        /// </summary>
        /// <param name="serviceComponentName">The service component name</param>
        /// <param name="appendURIProperty">If true will append uri property to return result.</param>
        /// <returns>Returns a list of sanitized URLs for the given service component</returns>
        public ReadOnlyCollection<string> URLsForWebApplication(string serviceComponentName, bool appendURIProperty)
        {
            // URLs from all matching service components and their members accumulate in this list.
            List<string> tmpURLList = new List<string>();

            // Any failure in the queries or the tree walk below is wrapped in MetadataException by
            // the catch.
            try
            {
                // The name is placed into a "contains" search, so several service components can
                // match and each contributes URLs.
                string tpl =
                    "<XMLSelect search=\"@Name contains '" + serviceComponentName + "'\"/>"
                    + "<Templates><ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <PropertySets/> <Trees/></ServiceComponent><PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent><TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection><AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>"
                    + "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\" SpecVersion=\"\" >"
                    + "	<SoftwareTrees/>"
                    + "	<Properties/>"
                    + " 	<PropertySets/>"
                    + "	<PropertyGroups/>"
                    + "	<DeployedComponents/>"
                    + "</SoftwareComponent>"
                    + "<PropertyGroup Name=\"\">"
                    + "	<GroupedProperties/>"
                    + "</PropertyGroup>"
                    + "<PropertySet Name=\"\">"
                    + "	<SetProperties/>"
                    + "</PropertySet>"
                    + "<Tree Name=\"\">"
                    + "	<SoftwareComponents/>"
                    + "	<Members/>"
                    + "</Tree>"
                    + "</Templates>";

                // The type argument here is ServiceComponent; the fallback below switches to
                // SoftwareComponent.
                Collection<OMSObject> lstObjects = ((IOMSObject)this).GetObjects("ServiceComponent", tpl);
                // COMPATIBILITY
                if ((serviceComponentName == "VisualAnalyticsTransportService") && (lstObjects.Count < 1))
                {
                    // The fallback runs only for the exact name checked above and only when no
                    // ServiceComponent matched. It searches for a SoftwareComponent whose Name
                    // contains the spaced form.
                    tpl =
                        "<XMLSelect search=\"@Name contains 'Visual Analytics Transport Service'\"/>"
                        +
                        "<Templates><ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <PropertySets/> <Trees/></ServiceComponent><PropertySet Name=\"\" PropertySetName=\"\"> <SetProperties/></PropertySet><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent><TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>	<Properties/></TCPIPConnection><AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/><Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>"
                        + "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\" SpecVersion=\"\" >"
                        + "	<SoftwareTrees/>"
                        + "	<Properties/>"
                        + " 	<PropertySets/>"
                        + "	<PropertyGroups/>"
                        + "	<DeployedComponents/>"
                        + "</SoftwareComponent>"
                        + "<PropertyGroup Name=\"\">"
                        + "	<GroupedProperties/>"
                        + "</PropertyGroup>"
                        + "<PropertySet Name=\"\">"
                        + "	<SetProperties/>"
                        + "</PropertySet>"
                        + "<Tree Name=\"\">"
                        + "	<SoftwareComponents/>"
                        + "	<Members/>"
                        + "</Tree>"
                        + "</Templates>";

                    // The fallback queries the SoftwareComponent type rather than
                    // ServiceComponent.
                    Collection<OMSObject> lstMiddlewareInf = ((IOMSObject)this).GetObjects("SoftwareComponent", tpl);
                    // ERROR
                    if (lstMiddlewareInf.Count < 1)
                    {
                        // With no fallback match either, the result is an empty list.
                        return tmpURLList.AsReadOnly();
                    }

                    // Only the first fallback match is used, and appendURIProperty is ignored on
                    // this path.
                    String strTmpURI = UrlFromSoftwareComponent(lstMiddlewareInf[0]);
                    // The fallback list always holds exactly one URL.
                    tmpURLList.Add(strTmpURI);
                    // Returning here skips the tree walk, which does not apply to the fallback
                    // component.
                    return tmpURLList.AsReadOnly();
                }

                // Return an empty list. Error when there are less than 1 to clean exit.
                if (lstObjects.Count < 1)
                {
                    // An empty result means no service component matched the name. It is not
                    // treated as an error.
                    return tmpURLList.AsReadOnly();
                }

                // Get the entire collapsed tree, including components nested 
                // by meta-trees
                foreach (OMSObject serviceComponent in lstObjects)
                {
                    // A service component without a Trees association adds no URLs and is skipped.
                    if (!serviceComponent.Associations.ContainsKey("Trees"))
                    {
                        // The skip applies only to this service component; the remaining matches
                        // are still processed.
                        continue;
                    }
                    // Only the first tree of each service component is read, then its
                    // SoftwareComponents association. An indexing failure here is caught below and
                    // rethrown as MetadataException.
                    Collection<OMSObject> members =
                        serviceComponent.Associations["Trees"].Objects[0].Associations["SoftwareComponents"].Objects;
                    // Each member adds one URL, or one per address entry when it carries an
                    // address list.
                    foreach (OMSObject member in members)
                    {
                        // When this property is present and non-empty on a member, it replaces URL
                        // building for that member.
                        String strExternalAddress =
                            member.GetAttributeFromPath(
                                "PropertySets/Application Configuration/SetProperties/EG.AMO.address/DefaultValue")
                            ;
                        // Members with an address list contribute those entries as-is, with no URI
                        // property appended.
                        if ((strExternalAddress != null) && (strExternalAddress.Length > 0))
                        {
                            //
                            // This is a BI server if we make it in here.
                            // The EG.AMO.address is a semicolon-separated list of host:port entries.
                            // We need to create multiple URLs
                            //
                            string[] splitAddress = strExternalAddress.Split(new char[] {';'},
                                                                             StringSplitOptions.RemoveEmptyEntries);
                            // RemoveEmptyEntries drops empty pieces, so "h1:80;;h2:81;" adds
                            // "h1:80" and "h2:81". Entries are not trimmed.
                            foreach (string address in splitAddress)
                            {
                                // Each host:port entry becomes its own list item.
                                tmpURLList.Add(address);
                            }
                        }
                        else
                        {
                            // Note already includes the path for the web application.
                            string strTmpURI = UrlFromSoftwareComponent(member);
                            // Stricky clooky to test for logon manager
                            string strURIProperty = string.Empty;
                            // When appendURIProperty is false, or the exact name is
                            // "LogonManager", the string stays empty and nothing is appended.
                            if (appendURIProperty && serviceComponentName != "LogonManager")
                            {
                                // The uri is read from the service component, not from the member,
                                // so every member under one service component gets the same
                                // suffix.
                                strURIProperty =
                                    serviceComponent.GetAttributeFromPath(
                                        "PropertySets/Directive/SetProperties/uri/DefaultValue");
                            }

                            // Strip off the leading "/"
                            if (strURIProperty != null && strURIProperty.StartsWith("/", StringComparison.Ordinal))
                            {
                                // Only one leading slash is removed. For example, "/portal"
                                // becomes "portal".
                                strURIProperty = strURIProperty.Substring(1);
                            }
                            // null, empty and whitespace values are not appended, so a uri of just
                            // "/" adds nothing after the slash is stripped.
                            if (!string.IsNullOrWhiteSpace(strURIProperty))
                            {
                                strTmpURI = string.Format("{0}/{1}", strTmpURI, strURIProperty);
                            }

                            // Each member without an address list adds exactly one URL.
                            tmpURLList.Add(strTmpURI);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is the same for every failure, including the fallback path; the
                // cause is kept as the inner exception.
                throw new MetadataException(eErrorCode.XMLParse, "Error parsing BI Web Application Directives", ex);
            }

            // The list holds address entries and built URLs in the order their members were
            // visited.
            return tmpURLList.AsReadOnly();
        }

        /// <summary>
        /// Returns the metadata required to generate a login target based on a logon manager
        /// </summary>
        /// <param name="webApp">Web Application for which to generate login URLs</param>
        /// <returns>Returns a dictionary of attributes related to the login target associated with
        /// the given logon manager</returns>
        public ReadOnlyCollection<Dictionary<string, string>> WebApplicationInformation(eWebApplication webApp)
        {
            // The enum is mapped to a name through s_DirectiveNames, and the call is handed to the
            // overload that takes that name.
            return WebApplicationInformation(s_DirectiveNames[webApp]);
        }
        #endregion
    }
}
