/*
 * Holds XML template strings for kinds of metadata object, each made of elements whose attribute
 * values are all empty. Small fragments such as Property, AuthDomain, Person and Document are
 * concatenated into the larger composite templates, so an edit to a small fragment reaches every
 * template that references it by name, but not templates that spell the same markup out as literal
 * text. All members are compile-time constants, and C# resolves references between them whatever
 * the declaration order. Most templates are sequences of sibling elements with no single root
 * element. FolderCheck is the one format string with numbered placeholders.
 */
using System;
using System.Linq.Expressions;
using System.Xml.Linq;

using GARRETRA.EC.Directory.Metadata;


namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Static, with only constant members, so it has no state and needs no initialisation or call
    /// order. Because public const values are copied into the code that reads them when that code
    /// is compiled, code in other assemblies must be recompiled before it sees an edit made here.
    /// </summary>
    public static class OMSTemplates
    {
        #region Templates

        #region Atomic Objects

        /// <summary>
        /// One self-closing element with five empty attributes. PropertyGroup, PropertySet,
        /// Directory, TCPIPConnection, DeployedComponent, SoftwareComponent, Action, BIContent,
        /// UserFolder, WRSProfiles, WebApplicationURLs, Server and Library embed it, some more than
        /// once, and ServiceComponent, Folder and RootFolder embed it through those. A change here
        /// therefore alters most of the templates in the class.
        /// </summary>
        public const string Property = "<Property Name=\"\" PropertyName=\"\" Delimiter=\"\" DefaultValue=\"\" UseValueOnly=\"\"/>";
        /// <summary>
        /// A single Extension element with Name, Value and UsageVersion. SoftwareComponent,
        /// BIContent, WRSProfiles, UserFolder, Server and Library embed it by name, and Folder and
        /// RootFolder get it through BIContent.
        /// </summary>
        public const string Extension = "<Extension Name=\"\" Value=\"\" UsageVersion=\"\"/>";
        /// <summary>
        /// A single Machine element. Only Server references this constant. Spawner writes the same
        /// element as its own literal text, so an edit here does not reach Spawner.
        /// </summary>
        public const string Machine = "<Machine Name=\"\" UsageVersion=\"\"/>";
        /// <summary>
        /// A single AuthenticationDomain element. Directory, TCPIPConnection, DeployedComponent,
        /// Login, Server and Library embed it by name. Server appends it twice. Library ends up
        /// with three copies: one directly after its first TCPIPConnection, one through Login, and
        /// one after its second TCPIPConnection.
        /// </summary>
        public const string AuthDomain = "<AuthenticationDomain Name=\"\" PublicType=\"\" UsageVersion=\"\"/>";
        /// <summary>
        /// A single IdentityGroup element with six empty attributes. Only Login references it, as
        /// the last of Login's four sibling elements, and Library gets it through Login.
        /// </summary>
        public const string IdentityGroup = "<IdentityGroup Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" DisplayName=\"\" GroupType=\"\"/>";
        /// <summary>
        /// A single Person element. SoftwareComponent and Login embed it by name. BIContent,
        /// WRSProfiles and UserFolder write the same markup as literal text, so edits here do not
        /// reach them.
        /// </summary>
        public const string Person = "<Person Name=\"\" DisplayName=\"\"/>";

        /// <summary>
        /// Two siblings: a PropertyGroup element with an empty Properties child, followed by the
        /// Property constant. SoftwareComponent and WRSProfiles append it. WebApplicationURLs
        /// writes its own PropertyGroup with a GroupedProperties child in place of Properties.
        /// </summary>
        public const string PropertyGroup = "<PropertyGroup Name=\"\">" +
                                            "\t<Properties/>" +
                                            "</PropertyGroup>" + Property;

        /// <summary>
        /// Two siblings: a PropertySet element with a SetProperties child, followed by Property.
        /// ServiceComponent, SoftwareComponent and WRSProfiles embed it. WebApplicationURLs opens
        /// with the same markup as literal text and later adds a second PropertySet that has only a
        /// Name attribute.
        /// </summary>
        public const string PropertySet = "<PropertySet Name=\"\" PropertySetName=\"\">" +
                                          " <SetProperties/>" +
                                          "</PropertySet>" + Property;

        /// <summary>
        /// Concatenation gives three siblings. ServiceComponent, with PropertySets and Trees
        /// children, is followed by PropertySet, which brings its own Property. So the string holds
        /// ServiceComponent, PropertySet and Property in that order. No other constant here
        /// references this one by name.
        /// </summary>
        public const string ServiceComponent = "<ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                   " <PropertySets/>" +
                                                   " <Trees/>" +
                                                   "</ServiceComponent>" +
                                                   PropertySet;

        /// <summary>
        /// Tree has Name, Desc, TreeType, UsageVersion, PublicType and the two metadata timestamp
        /// attributes, with ParentTree, Documents and Keywords children. It ends with Document,
        /// which is declared further down; const resolution allows that. The full value is four
        /// siblings: Tree, Document, TextStore and ExternalIdentity. Only Folder references this
        /// constant.
        /// </summary>
        public const string Tree = "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                                       " <ParentTree/>" +
                                       "\t<Documents/>" +
                                       "\t<Keywords/>" +
                                       "</Tree>" + Document;

        /// <summary>
        /// Same elements and attributes as Tree. The only difference in text is a tab instead of a
        /// space before the ParentTree child. SoftwareComponent, WRSProfiles, RootFolder and
        /// UserFolder start their folder or tree part with this constant, so edits to Tree do not
        /// reach them.
        /// </summary>
        public const string RootTree = "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                                       "\t<ParentTree/>" +
                                       "\t<Documents/>" +
                                       "\t<Keywords/>" +
                                       "</Tree>" + Document;

        /// <summary>
        /// Six siblings, laid out as a chain from directory to connection. First Directory, with
        /// Properties and DeployedComponents children, then Property. Then DeployedComponent with
        /// SourceConnections, then TCPIPConnection with Domain and Properties children, then
        /// AuthDomain and a final Property. The part from DeployedComponent onward has the same
        /// text as the DeployedComponent constant but is written out, so edits to that constant do
        /// not carry over here.
        /// </summary>
        public const string Directory = "<Directory Name=\"\" DirectoryName=\"\">" +
                                            "\t<Properties/>" +
                                            "\t<DeployedComponents/>" +
                                        "</Directory>" + Property + 
                                        "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                            " <SourceConnections/>" +
                                        "</DeployedComponent>" +
                                        "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\">" +
                                            " <Domain/>" +
                                            "\t<Properties/>" +
                                        "</TCPIPConnection>" +
                                        AuthDomain + Property;

        /// <summary>
        /// TCPIPConnection carries HostName, Port, ApplicationProtocol, CommunicationProtocol and
        /// Service, and has empty Domain and Properties children. The AuthenticationDomain and
        /// Property elements follow it, giving three siblings. No other constant references this
        /// one by name. Directory, DeployedComponent, Server and Library each write their own copy
        /// of the TCPIPConnection element.
        /// </summary>
        public const string TCPIPConnection = "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\">" +
                                            " <Domain/>" +
                                            "\t<Properties/>" +
                                        "</TCPIPConnection>" +
                                        AuthDomain + Property;

        /// <summary>
        /// A DeployedComponent element with a SourceConnections child, followed by literal text
        /// equal to the TCPIPConnection constant: TCPIPConnection, AuthenticationDomain and
        /// Property, four siblings in all. SoftwareComponent, WRSProfiles and WebApplicationURLs
        /// append it by name.
        /// </summary>
        public const string DeployedComponent = "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                    " <SourceConnections/>" +
                                                "</DeployedComponent>" +
                                                "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\">" +
                                                " <Domain/>" +
                                                "\t<Properties/>" +
                                              "</TCPIPConnection>" +
                                              AuthDomain + Property;

        /// <summary>
        /// Starts with a SoftwareComponent element whose children are SoftwareTrees, Properties,
        /// PropertyGroups, PropertySets and DeployedComponents. RootTree follows, then Property and
        /// Extension. Next comes a long literal run with one template per object kind (libraries,
        /// classifier maps, transformations, reports, tables, cubes, dimensions, OLAP schemas,
        /// prompts, files), the same run BIContent holds. It ends with Person, Document,
        /// PrimaryType, Document again, PropertySet, PropertyGroup and DeployedComponent. Some
        /// element names therefore recur with different children: DatabaseSchema twice and
        /// ServerComponent twice, for example.
        /// </summary>
        public const string SoftwareComponent = "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                "\t<SoftwareTrees/>" +
                                                "\t<Properties/>" +
                                                "\t<PropertyGroups/> " +
                                                "  <PropertySets/>" +
                                                "\t<DeployedComponents/>" +
                                                "</SoftwareComponent>" +
                                                RootTree +
                                                Property +
                                                Extension +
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
                                                "\t<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                                                "</ClassifierMap>" +
                                                "<TextStore Name=\"\" StoredText=\"\"/>" +
                                                "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                "\t<TransformationSources/> " +
                                                "  <ResponsibleParties/>" +
                                                "\t<Trees/>" +
                                                "\t<Keywords/>" +
                                                "\t<Properties/>" +
                                                "\t<ExternalIdentities/>" +
                                                "</Transformation>" +
                                                "\t<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                                "<Keyword Name=\"\"/>" +
                                                "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">  " +
                                                "<Trees/>" +
                                                "</Report>" +
                                                "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                "\t<TablePackage/>" +
                                                "\t<Keywords/> <Trees/>" +
                                                "</PhysicalTable>" +
                                                "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                                "<UsedByPackages/>" +
                                                "</DatabaseSchema>" +
                                                "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                "\t<AssociatedOLAPSchema/> " +
                                                "  <Dimensions/>" +
                                                "\t<Keywords/> <Trees/>" +
                                                "</Cube>" +
                                                "<Dimension Name=\"\" DimensionType=\"\">" +
                                                "   <Levels/>" +
                                                "</Dimension>" +
                                                "<SharedDimension Name=\"\" DimensionType=\"\"> " +
                                                "  <Levels/>" +
                                                "</SharedDimension>" +
                                                "<Level Name=\"\" LevelType=\"\" />" +
                                                "<OLAPSchema Name=\"\" PublicType=\"\">" +
                                                "\t<DeployedComponents/>" +
                                                "</OLAPSchema>" +
                                                "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                                "<DeployedComponents/>" +
                                                "  <UsedByPackages/>" +
                                                "</DatabaseSchema>" +
                                                "<ServerComponent Name=\"\">  " +
                                                "<SourceConnections/>" +
                                                "</ServerComponent>" +
                                                "<GARRETRAClientConnection Name=\"\">  " +
                                                "<Libraries/>" +
                                                "</GARRETRAClientConnection>" +
                                                "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                                "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                                "<ResponsibleParty Name=\"\" Role=\"\">  " +
                                                "<Persons Name=\"\"/>" +
                                                "</ResponsibleParty>" +
                                                "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                                Person + 
                                                Document +
                                                "<PrimaryType PublicType=\"\"/>" +
                                                Document +
                                                PropertySet +
                                                PropertyGroup +
                                                DeployedComponent
                                                ;

        /// <summary>
        /// Two siblings. A SoftwareComponent element has only a Notes child. It is followed by a
        /// TextStore element that, unlike the TextStore inside Document, carries PublicType and
        /// UsageVersion instead of TextRole.
        /// </summary>
        public const string WIPNotes = "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                       "   <Notes/>" +
                                       "</SoftwareComponent>" +
                                       "<TextStore Name=\"\" PublicType=\"\" UsageVersion=\"\" StoredText=\"\"/>";

        /// <summary>
        /// Four siblings forming a chain. A SoftwareComponent with a SoftwareTrees child comes
        /// first. Next is a literal Tree with SubTrees, Members and Properties children; these
        /// children differ from the Tree constant's. Then an ApplicationAction with Name and Desc,
        /// and finally the Property constant.
        /// </summary>
        public const string Action = "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                     "\t<SoftwareTrees/>" +
                                     "</SoftwareComponent>" +
                                     "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                                     "\t<SubTrees/> <Members/> <Properties/>" +
                                     "</Tree>" + "<ApplicationAction Name=\"\" Desc=\"\"/>" + Property;

        /// <summary>
        /// Three siblings. Document has URI, Id, Desc, timestamp and version attributes, with
        /// Notes, Keywords and ExternalIdentities children. Then come a TextStore with TextRole and
        /// StoredText, and an ExternalIdentity with Identifier. Tree and RootTree reference it
        /// before its declaration, which const resolution permits. Through them, and by direct
        /// reference, it appears in most folder and component templates, in some of them several
        /// times.
        /// </summary>
        public const string Document = "<Document Name=\"\" URI=\"\" Id=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                       " <Notes/>" +
                                       " <Keywords/>" +
                                       " <ExternalIdentities/>" +
                                       "</Document>" +
                                       "<TextStore Name=\"\" TextRole=\"\" StoredText=\"\"/>" +
                                       "<ExternalIdentity Name=\"\" Identifier=\"\"/>";

        /// <summary>
        /// Holds no owning element of its own; it opens directly with Property and Extension.
        /// Folder and RootFolder place Tree or RootTree in front of it. The body is the run of
        /// per-kind object templates, from ServerContext through File, followed by a literal
        /// Person, Document and a PrimaryType element. SoftwareComponent, WRSProfiles and
        /// UserFolder repeat this run as literal text instead of referencing it, so edits here do
        /// not reach them.
        /// </summary>
        public const string BIContent = Property +
                                        Extension +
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
                                        "\t<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                                        "</ClassifierMap>" +
                                        "<TextStore Name=\"\" StoredText=\"\"/>" +
                                        "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                        "\t<TransformationSources/> " +
                                        "  <ResponsibleParties/>" +
                                        "\t<Trees/>" +
                                        "\t<Keywords/>" +
                                        "\t<Properties/>" +
                                        "\t<ExternalIdentities/>" +
                                        "</Transformation>" +
                                        "\t<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                        "<Keyword Name=\"\"/>" +
                                        "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">  " +
                                        "<Trees/>" +
                                        "</Report>" +
                                        "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                        "\t<TablePackage/>" +
                                        "\t<Keywords/> <Trees/>" +
                                        "</PhysicalTable>" +
                                        "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                        "<UsedByPackages/>" +
                                        "</DatabaseSchema>" +
                                        "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                        "\t<AssociatedOLAPSchema/> " +
                                        "  <Dimensions/>" +
                                        "\t<Keywords/> <Trees/>" +
                                        "</Cube>" +
                                        "<Dimension Name=\"\" DimensionType=\"\">" +
                                        "   <Levels/>" +
                                        "</Dimension>" +
                                        "<SharedDimension Name=\"\" DimensionType=\"\"> " +
                                        "  <Levels/>" +
                                        "</SharedDimension>" +
                                        "<Level Name=\"\" LevelType=\"\" />" +
                                        "<OLAPSchema Name=\"\" PublicType=\"\">" +
                                        "\t<DeployedComponents/>" +
                                        "</OLAPSchema>" +
                                        "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                        "<DeployedComponents/>" +
                                        "  <UsedByPackages/>" +
                                        "</DatabaseSchema>" +
                                        "<ServerComponent Name=\"\">  " +
                                        "<SourceConnections/>" +
                                        "</ServerComponent>" +
                                        "<GARRETRAClientConnection Name=\"\">  " +
                                        "<Libraries/>" +
                                        "</GARRETRAClientConnection>" +
                                        "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                        "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                        "<ResponsibleParty Name=\"\" Role=\"\">  " +
                                        "<Persons Name=\"\"/>" +
                                        "</ResponsibleParty>" +
                                        "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                        "<Person Name=\"\" DisplayName=\"\"/>" +
                                        Document +
                                        "<PrimaryType PublicType=\"\"/>";

        /// <summary>
        /// Four siblings. A Login element with UserID, Password, Id and PublicType and with Domain
        /// and AssociatedIdentity children is followed by AuthDomain, Person and IdentityGroup.
        /// Library embeds it by name. Library also adds a second, self-closing Login with Name,
        /// UserID and Password, so Login appears there in two shapes.
        /// </summary>
        public const string Login = "<Login UserID=\"\" Password=\"\" Id=\"\" PublicType=\"\">" +
                                    "\t<Domain/>" +
                                    "\t<AssociatedIdentity/>" +
                                    "</Login>" +
                                    AuthDomain +
                                    Person +
                                    IdentityGroup;

        /// <summary>
        /// Holds the same sequence of elements as SoftwareComponent, element by element, but as a
        /// separate literal, so edits to SoftwareComponent do not reach it. The only
        /// reference-level difference is that Person is written out here instead of using the
        /// Person constant.
        /// </summary>
        public const string WRSProfiles = "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                           "\t<SoftwareTrees/>" +
                                           "\t<Properties/>" +
                                           "\t<PropertyGroups/> " +
                                           "  <PropertySets/>" +
                                           "\t<DeployedComponents/>" +
                                           "</SoftwareComponent>" +
                                           RootTree +
                                           Property +
                                           Extension +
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
                                           "\t<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                                           "</ClassifierMap>" +
                                           "<TextStore Name=\"\" StoredText=\"\"/>" +
                                           "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                           "\t<TransformationSources/> " +
                                           "  <ResponsibleParties/>" +
                                           "\t<Trees/>" +
                                           "\t<Keywords/>" +
                                           "\t<Properties/>" +
                                           "\t<ExternalIdentities/>" +
                                           "</Transformation>" +
                                           "\t<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                           "<Keyword Name=\"\"/>" +
                                           "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">  " +
                                           "<Trees/>" +
                                           "</Report>" +
                                           "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                           "\t<TablePackage/>" +
                                           "\t<Keywords/> <Trees/>" +
                                           "</PhysicalTable>" +
                                           "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                           "<UsedByPackages/>" +
                                           "</DatabaseSchema>" +
                                           "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                           "\t<AssociatedOLAPSchema/> " +
                                           "  <Dimensions/>" +
                                           "\t<Keywords/> <Trees/>" +
                                           "</Cube>" +
                                           "<Dimension Name=\"\" DimensionType=\"\">" +
                                           "   <Levels/>" +
                                           "</Dimension>" +
                                           "<SharedDimension Name=\"\" DimensionType=\"\"> " +
                                           "  <Levels/>" +
                                           "</SharedDimension>" +
                                           "<Level Name=\"\" LevelType=\"\" />" +
                                           "<OLAPSchema Name=\"\" PublicType=\"\">" +
                                           "\t<DeployedComponents/>" +
                                           "</OLAPSchema>" +
                                           "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                           "<DeployedComponents/>" +
                                           "  <UsedByPackages/>" +
                                           "</DatabaseSchema>" +
                                           "<ServerComponent Name=\"\">  " +
                                           "<SourceConnections/>" +
                                           "</ServerComponent>" +
                                           "<GARRETRAClientConnection Name=\"\">  " +
                                           "<Libraries/>" +
                                           "</GARRETRAClientConnection>" +
                                           "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                           "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                           "<ResponsibleParty Name=\"\" Role=\"\">  " +
                                           "<Persons Name=\"\"/>" +
                                           "</ResponsibleParty>" +
                                           "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                           "<Person Name=\"\" DisplayName=\"\"/>" +
                                           Document +
                                           "<PrimaryType PublicType=\"\"/>" +
                                           Document +
                                           PropertySet +
                                           PropertyGroup +
                                           DeployedComponent
                                           ;

        /// <summary>
        /// Begins with literal text equal to ServiceComponent: ServiceComponent, PropertySet and
        /// Property. DeployedComponent and another Property follow. Next is a SoftwareComponent
        /// that adds SoftwareVersion and SpecVersion attributes, then a PropertyGroup with
        /// GroupedProperties, a PropertySet with only Name, and a Tree with SoftwareComponents and
        /// Members children. PropertySet and Property each appear more than once, in differing
        /// shapes.
        /// </summary>
        public const string WebApplicationURLs =  "<ServiceComponent Name=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                                  " <PropertySets/>" +
                                                  " <Trees/>" +
                                                  "</ServiceComponent>" +
                                                  "<PropertySet Name=\"\" PropertySetName=\"\">" +
                                                  " <SetProperties/>" +
                                                  "</PropertySet>" +
                                                  Property +
                                                  DeployedComponent +
                                                  Property +
                                                  "<SoftwareComponent Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\" SpecVersion=\"\" >" +
                                                  "\t<SoftwareTrees/>" +
                                                  "\t<Properties/>" +
                                                  "\t<PropertySets/>" +
                                                  "\t<PropertyGroups/>" +
                                                  "\t<DeployedComponents/>" +
                                                  "</SoftwareComponent>" +
                                                  "<PropertyGroup Name=\"\">" +
                                                  "\t<GroupedProperties/>" +
                                                  "</PropertyGroup>" +
                                                  "<PropertySet Name=\"\">" +
                                                  "\t<SetProperties/>" +
                                                  "</PropertySet>" +
                                                  "<Tree Name=\"\">" +
                                                  "\t<SoftwareComponents/>" +
                                                  "\t<Members/>" +
                                                  "</Tree>";

        /// <summary>
        /// Attributes use single quotes with spaces around the equals sign; XML accepts both, so
        /// they parse like the double-quoted forms elsewhere. There are three siblings.
        /// SoftwareComponent has DeployedComponents, and DeployedComponent has SourceConnections.
        /// The TCPIPConnection is self-closing and lacks ApplicationProtocol and the Domain and
        /// Properties children that the TCPIPConnection constant has.
        /// </summary>
        public const string WIP = "<SoftwareComponent Name = ''>" +
                                  "\t<DeployedComponents/>" +
                                  "</SoftwareComponent>" +
                                  "<DeployedComponent Name = ''>" +
                                  "\t<SourceConnections/>" +
                                  "</DeployedComponent>" +
                                  "<TCPIPConnection Name = '' CommunicationProtocol = '' HostName = '' Port = '' Service = ''/>";

        /// <summary>
        /// A single GetMetadataObjects request element written in composite-format style. {0} fills
        /// Reposid. {1} sits inside a single-quoted predicate that matches objects by their Id
        /// attribute, so a value containing an apostrophe ends that literal early. {2} becomes an
        /// element name inside the Tree template; for example, Members gives an empty Members
        /// element under Tree. Type and NS are fixed, and Flags is a fixed number. If filled with
        /// string.Format, three arguments are required.
        /// </summary>
        public const string FolderCheck = "<GetMetadataObjects>" +
                                            "\t<Reposid>{0}</Reposid>" +
                                            "\t<Type>Tree</Type>" +
                                            "\t<Objects/>" +
                                            "\t<NS>GARRETRA</NS>" +
                                            "\t<Flags>388</Flags>" +
                                            "\t<Options>" +
                                                "\t\t<XMLSelect search =\"*[@Id='{1}']\"/>" +
                                                "\t\t<Templates>" +
                                                    "\t\t\t<Tree Name=\"\">" +
                                                        "\t\t\t\t<{2}/>" +
                                                    "\t\t\t</Tree>" +
                                                "\t\t</Templates>" +
                                            "\t</Options>" +
                                          "</GetMetadataObjects>";

        /// <summary>
        /// Folder is Tree followed by BIContent. The string opens with Tree, Document, TextStore
        /// and ExternalIdentity, then continues with Property, Extension and the rest of
        /// BIContent's object templates, ending with PrimaryType.
        /// </summary>
        public const string Folder = Tree + BIContent;

        /// <summary>
        /// RootFolder is RootTree followed by BIContent. Since RootTree differs from Tree only in
        /// one whitespace character, this holds the same elements as Folder. The two can drift
        /// apart only if Tree or RootTree is edited on its own.
        /// </summary>
        public const string RootFolder = RootTree + BIContent;

        /// <summary>
        /// Holds the same elements as RootFolder followed by one extra Person element, so Person
        /// appears twice near the end. BIContent's part is written out as literal text here rather
        /// than referenced, so edits to BIContent do not reach it.
        /// </summary>
        public const string UserFolder = RootTree +
                                          Property +
                                          Extension +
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
                                          "\t<Keywords/> <Notes/> <Prompts/> <ResponsibleParties/>" +
                                          "</ClassifierMap>" +
                                          "<TextStore Name=\"\" StoredText=\"\"/>" +
                                          "<Transformation Name=\"\" Desc=\"\" TransformRole=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "\t<TransformationSources/> " +
                                          "  <ResponsibleParties/>" +
                                          "\t<Trees/>" +
                                          "\t<Keywords/>" +
                                          "\t<Properties/>" +
                                          "\t<ExternalIdentities/>" +
                                          "</Transformation>" +
                                          "\t<ExternalIdentity Name=\"\" Identifier=\"\"/>" +
                                          "<Keyword Name=\"\"/>" +
                                          "<Report Name=\"\" ReportType=\"\" UsageVersion=\"\">  " +
                                          "<Trees/>" +
                                          "</Report>" +
                                          "<PhysicalTable Name=\"\" Desc=\"\" GARRETRATableName=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "\t<TablePackage/>" +
                                          "\t<Keywords/> <Trees/>" +
                                          "</PhysicalTable>" +
                                          "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                          "<UsedByPackages/>" +
                                          "</DatabaseSchema>" +
                                          "<Cube Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                          "\t<AssociatedOLAPSchema/> " +
                                          "  <Dimensions/>" +
                                          "\t<Keywords/> <Trees/>" +
                                          "</Cube>" +
                                          "<Dimension Name=\"\" DimensionType=\"\">" +
                                          "   <Levels/>" +
                                          "</Dimension>" +
                                          "<SharedDimension Name=\"\" DimensionType=\"\"> " +
                                          "  <Levels/>" +
                                          "</SharedDimension>" +
                                          "<Level Name=\"\" LevelType=\"\" />" +
                                          "<OLAPSchema Name=\"\" PublicType=\"\">" +
                                          "\t<DeployedComponents/>" +
                                          "</OLAPSchema>" +
                                          "<DatabaseSchema Name=\"\" SchemaName=\"\">  " +
                                          "<DeployedComponents/>" +
                                          "  <UsedByPackages/>" +
                                          "</DatabaseSchema>" +
                                          "<ServerComponent Name=\"\">  " +
                                          "<SourceConnections/>" +
                                          "</ServerComponent>" +
                                          "<GARRETRAClientConnection Name=\"\">  " +
                                          "<Libraries/>" +
                                          "</GARRETRAClientConnection>" +
                                          "<Prompt Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                          "<PromptGroup Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                          "<ResponsibleParty Name=\"\" Role=\"\">  " +
                                          "<Persons Name=\"\"/>" +
                                          "</ResponsibleParty>" +
                                          "<File Name=\"\" Desc=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\"/>" +
                                          "<Person Name=\"\" DisplayName=\"\"/>" +
                                          Document +
                                          "<PrimaryType PublicType=\"\"/>" +
                                          "<Person Name=\"\" DisplayName=\"\"/>";

        /// <summary>
        /// A single ServerComponent element with ClassIdentifier and six association children:
        /// Properties, AssociatedMachine, SourceConnections, ServiceTypes, UsingComponents and
        /// SoftwareTrees. Spawner and Server open with the same markup as literal text, so edits
        /// here do not reach them. The ServerComponent elements inside BIContent and Library have
        /// other, smaller shapes.
        /// </summary>
        public const string ServerComponent = "<ServerComponent Name=\"\" ClassIdentifier=\"\">" +
                                              "\t<Properties/>" +
                                              "\t<AssociatedMachine/>" +
                                              "\t<SourceConnections/>" +
                                              "\t<ServiceTypes/>" +
                                              "\t<UsingComponents/> <SoftwareTrees/>" +
                                              "</ServerComponent>";

        /// <summary>
        /// A single ServerContext element with SoftwareVersion and with UsingComponents, Extensions
        /// and ServiceTypes children. Server repeats this markup as literal text. Library has its
        /// own ServerContext with only an Extensions child.
        /// </summary>
        public const string ServerContext = "<ServerContext Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\">" +
                                             "\t<UsingComponents/>" +
                                             "\t<Extensions/>" +
                                             "\t<ServiceTypes/>" +
                                             "</ServerContext>";

        /// <summary>
        /// A single LogicalServer element with ClassIdentifier and with UsingComponents, Properties
        /// and Extensions children. Server repeats this markup literally. BIContent and the other
        /// folder templates use a LogicalServer with only a UsedByComponents child.
        /// </summary>
        public const string LogicalServer = "<LogicalServer Name=\"\" Desc=\"\" ClassIdentifier=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                            "\t<UsingComponents/>" +
                                            "\t<Properties/>" +
                                            "\t<Extensions/>" +
                                            "</LogicalServer>";

        /// <summary>
        /// Three siblings. The first is markup equal to the ServerComponent constant, then a
        /// Machine element equal to the Machine constant, then a literal Tree whose only child is
        /// Members. All three are written out rather than referenced.
        /// </summary>
        public const string Spawner = "<ServerComponent Name=\"\" ClassIdentifier=\"\">" +
                                      "\t<Properties/>" +
                                      "\t<AssociatedMachine/>" +
                                      "\t<SourceConnections/>" +
                                      "\t<ServiceTypes/>" +
                                      "\t<UsingComponents/> <SoftwareTrees/>" +
                                      "</ServerComponent>" +
                                      "<Machine Name=\"\" UsageVersion=\"\"/>" +
                                      "<Tree Name=\"\" Desc=\"\" TreeType=\"\" UsageVersion=\"\" PublicType=\"\" MetadataCreated=\"\" MetadataUpdated=\"\">" +
                                      "\t<Members/>" +
                                      "</Tree>";

        /// <summary>
        /// Ten siblings in this order: ServerComponent, ServerContext and LogicalServer (each equal
        /// to its own constant but written out), then a TCPIPConnection with Domain and Properties.
        /// After that come AuthDomain and Property twice in a row, then Machine and Extension. Only
        /// the last six come from constant references.
        /// </summary>
        public const string Server = "<ServerComponent Name=\"\" ClassIdentifier=\"\">" +
                                      "\t<Properties/>" +
                                      "\t<AssociatedMachine/>" +
                                      "\t<SourceConnections/>" +
                                      "\t<ServiceTypes/>" +
                                      "\t<UsingComponents/> <SoftwareTrees/>" +
                                      "</ServerComponent>" +
                                     "<ServerContext Name=\"\" Desc=\"\" PublicType=\"\" UsageVersion=\"\" SoftwareVersion=\"\">" +
                                     "\t<UsingComponents/>" +
                                     "\t<Extensions/>" +
                                     "\t<ServiceTypes/>" +
                                     "</ServerContext>" +
                                     "<LogicalServer Name=\"\" Desc=\"\" ClassIdentifier=\"\" PublicType=\"\" UsageVersion=\"\">" +
                                     "\t<UsingComponents/>" +
                                     "\t<Properties/>" +
                                     "\t<Extensions/>" +
                                     "</LogicalServer>" +
                                     "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\">" +
                                     " <Domain/>" +
                                     "\t<Properties/>" +
                                     "</TCPIPConnection>" +
                                     AuthDomain + Property + AuthDomain + Property +
                                     Machine + Extension;

        /// <summary>
        /// Opens with Directory's six elements written out, then Extension. A GARRETRALibrary
        /// follows with IsDBMSLibname, IsPreassigned and Engine plus seven children, then Login's
        /// four elements. Next are DatabaseSchema, a GARRETRAClientConnection with Properties,
        /// Domain and Source, a ServerContext, a ServerComponent, and a TCPIPConnection with
        /// AuthDomain and Property. It ends with a self-closing Login, a File with FileName and
        /// TextRole, and a Tree whose only child is ParentTree.
        /// </summary>
        public const string Library = "<Directory Name=\"\" DirectoryName=\"\">" +
                                      "\t<Properties/>" +
                                      "\t<DeployedComponents/>" +
                                      "</Directory>" +
                                      Property +
                                      "<DeployedComponent Name=\"\" PublicType=\"\" UsageVersion=\"\"> <SourceConnections/></DeployedComponent><TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> <Domain/>\t<Properties/></TCPIPConnection>" +
                                      AuthDomain +
                                      Property + Extension +
                                      "<GARRETRALibrary Name=\"\" Desc=\"\" Libref=\"\" MetadataCreated=\"\" MetadataUpdated=\"\" PublicType=\"\" UsageVersion=\"\" IsDBMSLibname=\"\" IsPreassigned=\"\" Engine=\"\">" +
                                      "\t<LibraryConnection/>" +
                                      "\t<DeployedComponents/>" +
                                      "\t<UsingPackages/>" +
                                      "\t<Properties/>" +
                                      "\t<Extensions/> <Trees/> <DefaultLogin/>" +
                                      "</GARRETRALibrary>" +
                                      Login +
                                      "<DatabaseSchema Name=\"\" SchemaName=\"\"/>" +
                                      "<GARRETRAClientConnection Name=\"\" AuthenticationType=\"\" ApplicationProtocol=\"\" RemoteAddress=\"\" Port=\"\">" +
                                      "\t<Properties/>" +
                                      "\t<Domain/>" +
                                      "\t<Source/>" +
                                      "</GARRETRAClientConnection>" +
                                      "<ServerContext Name=\"\">" +
                                      "\t<Extensions/>" +
                                      "</ServerContext>" +
                                      "<ServerComponent ClassIdentifier=\"\" Name=\"\">" +
                                      "   <Properties/>" +
                                      "   <SourceConnections/>" +
                                      "</ServerComponent>" +
                                      "<TCPIPConnection Name=\"\" HostName=\"\" Port=\"\" ApplicationProtocol=\"\" CommunicationProtocol=\"\" Service=\"\"> " +
                                      "<Domain/>" +
                                      "\t<Properties/>" +
                                      "</TCPIPConnection>" +
                                      AuthDomain +
                                      Property +
                                      "<Login Name=\"\" UserID=\"\" Password=\"\"/>" +
                                      "<File Name=\"\" FileName=\"\" TextRole=\"\"/>" +
                                      "<Tree Name=\"\"> <ParentTree/></Tree>"
                                      ;
        #endregion
        #endregion
    }
}
