/*
 * Checks OMSProvider and its helper classes against a Repository written per test from c_Objects
 * plus the user's identity groups in c_Groups. Most tests call Connect, which writes the
 * repository with a given web port and returns a provider ready to query. Queries return lists of
 * XML strings, which Single parses and filters by Name. Later tests exercise HostPortSet,
 * VersionChecker and OMSObject on their own, with no repository access.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Metadata.Utilities;
using GARRETRA.EC.Utilities.Misc;
using Microsoft.Web.Services3;
using Stubs.Wip;
using Xunit;

namespace Tests.ECDirectory
{
    /// <summary>OMSProvider against the metadata repository stand-in, on a repository file each test writes.</summary>
    [Collection("Metadata repository")] // the repository setting is process-wide
    public class MetadataTests : IDisposable
    {
        /// <summary>
        /// Groups of the test user; Analysts owns a login for OracleAuth, which is what GetLogin
        /// returns until the user adds a login of their own for that domain.
        /// </summary>
        private const string c_Groups = @"
 <IdentityGroups><IdentityGroup Id='A5TST000.G0000001' Name='Analysts' DisplayName='Analysts' UsageVersion='1000000'>
  <Logins><Login Id='A5TST000.L0000002' UserID='dbuser' Password='dbpw'><Domain><AuthenticationDomain Id='A5TST000.D0000002' Name='OracleAuth'/></Domain></Login></Logins>
 </IdentityGroup></IdentityGroups>";
        /// <summary>
        /// Reports holds one member of each browsed kind, Archive sits empty under Reports, and a
        /// library is linked to the same server context that the stored process uses. Sales Project
        /// has two sources: an inline ExternalTable and a reference to the CLASS table. wipPort
        /// fills the format placeholder of the combined text, so tests that run a web server pass
        /// its port here.
        /// </summary>
        private const string c_Objects = @"<Person Id='A5TST000.P0000002' Name='guest' UsageVersion='1000000'/>
<IdentityGroup Id='A5TST000.G0000002' Name='Admins' GroupType='ROLE' UsageVersion='1000000'/>
<GARRETRALibrary Id='A5TST000.B0000001' Name='Sales Lib' Libref='SALES' Engine='BASE' IsDBMSLibname='0' IsPreassigned='0' UsageVersion='1000000'>
 <DeployedComponents><ServerContext ObjRef='A5TST000.W0000001'/></DeployedComponents>
 <UsingPackages><Directory Id='A5TST000.B0000002' Name='Sales Dir' DirectoryName='/data/sales'/></UsingPackages>
 <Properties><Property Id='A5TST000.B0000003' Name='ACCESS' PropertyName='ACCESS' Delimiter='=' DefaultValue='READONLY'/></Properties></GARRETRALibrary>
<Tree Id='A5TST000.F0000002' Name='Reports' TreeType='BIP Folder' PublicType='Folder' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree><Members>
 <ClassifierMap Id='A5TST000.R0000001' Name='Sales SP' PublicType='StoredProcess' UsageVersion='2000000'><ComputeLocations><ServerContext ObjRef='A5TST000.W0000001'/></ComputeLocations></ClassifierMap>
 <ClassifierMap Id='A5TST000.R0000002' Name='Sales Project' PublicType='Project.EG' TransformRole='Project' UsageVersion='1000000'><TransformationSources><ExternalTable Id='A5TST000.R000000A' Name='Scratch'/><PhysicalTable ObjRef='A5TST000.R0000004'/></TransformationSources></ClassifierMap>
 <Transformation Id='A5TST000.R0000003' Name='Sales Map' PublicType='InformationMap.Relational' UsageVersion='1000000'><TransformationSources><PhysicalTable ObjRef='A5TST000.R0000004'/></TransformationSources></Transformation>
 <PhysicalTable Id='A5TST000.R0000004' Name='CLASS' GARRETRATableName='CLASS' PublicType='Table' UsageVersion='1000000'><TablePackage><GARRETRALibrary ObjRef='A5TST000.B0000001'/></TablePackage></PhysicalTable>
 <Cube Id='A5TST000.R0000005' Name='Sales Cube' PublicType='Cube' UsageVersion='5000000'><AssociatedOLAPSchema><OLAPSchema Id='A5TST000.R0000006' Name='Sales Schema'><DeployedComponents><ServerContext Id='A5TST000.R0000007' Name='OLAP App'/></DeployedComponents></OLAPSchema></AssociatedOLAPSchema></Cube>
 <Transformation Id='A5TST000.R0000008' Name='Sales Report' PublicType='Report' UsageVersion='1000000'/>
 <Prompt Id='A5TST000.R0000009' Name='Region' PublicType='Prompt' UsageVersion='1000000'/>
</Members></Tree>
<Tree Id='A5TST000.F0000003' Name='Archive' TreeType='BIP Folder' PublicType='Folder' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000002'/></ParentTree></Tree>
<SoftwareComponent Id='A5TST000.E0000001' Name='Enterprise Guide'><SoftwareTrees><Tree Id='A5TST000.E0000002' Name='ApplicationActions'>
 <Members><ApplicationAction Id='A5TST000.E0000003' Name='Export' ActionIdentifier='ExportData' ActionType='Feature'/></Members></Tree></SoftwareTrees></SoftwareComponent>
<ServiceComponent Id='A5TST000.H0000001' Name='DisplayDashboard'>
 <PropertySets><PropertySet Id='A5TST000.H0000002' Name='Directive'><SetProperties><Property Id='A5TST000.H0000003' Name='uri' DefaultValue='/show.do'/></SetProperties></PropertySet></PropertySets>
 <Trees><Tree Id='A5TST000.H0000004' Name='Dashboards'><SoftwareComponents><SoftwareComponent Id='A5TST000.H0000005' Name='BI Dashboard'><DeployedComponents>
  <DeployedComponent Id='A5TST000.H0000006' Name='Registered GARRETRA Application'><SourceConnections><TCPIPConnection Id='A5TST000.H0000007' Name='Connection URI' CommunicationProtocol='http' HostName='127.0.0.1' Port='8080' Service='/Dashboard'/></SourceConnections></DeployedComponent>
 </DeployedComponents></SoftwareComponent></SoftwareComponents></Tree></Trees></ServiceComponent>
<ServiceComponent Id='A5TST000.H0000008' Name='DisplayDashboard Legacy'/>
<SoftwareComponent Id='A5TST000.J0000004' Name='WIP' ClassIdentifier='webinfpltfm'><Notes><TextStore Id='A5TST000.J0000005' Name='Public Configuration Properties'
 StoredText='theme=dark&#10;logon.url=http://127.0.0.1/logon?app=eg'/></Notes></SoftwareComponent>
" + Repository.WebServices;

        private readonly Repository m_Repository = new Repository();

        /// <summary>
        /// Separate from Connect so a test can write the repository and then build and connect its
        /// own provider.
        /// </summary>
        private void WriteRepository(int wipPort)
        {
            // The groups go in through the user argument, so they are attached to the test user
            // rather than written as free objects.
            m_Repository.Write(string.Format(c_Objects, wipPort), user: c_Groups);
        }

        private OMSProvider Connect(int wipPort = 1)
        {
            WriteRepository(wipPort);
            // Tests query the returned provider without connecting it themselves.
            return m_Repository.Provider();
        }

        private static XElement Single(List<string> xml, string name)
        {
            // Single throws when no element or more than one element has the name, so a missing or
            // duplicated object fails the test.
            return xml.Select(XElement.Parse).Single(x => (string)x.Element("Name") == name);
        }

        public void Dispose()
        {
            m_Repository.Dispose();
        }

        [Fact]
        public void ProfileRoundTripKeepsHostsAndEncryptsPassword()
        {
            var provider = new OMSProvider("meta1", "8561", "sasdemo", "secret", "");
            // Hosts and ports are space-separated lists paired by position: the first host with
            // the first port, and so on.
            provider.SetHostsAndPorts("meta1 meta2", "8561 8562");
            provider.ProviderName = "Prod";
            provider.SaveLogin = true;
            var node = new XmlDocument();
            // Round-tripped through XmlDocument because the loading constructor takes an
            // XmlElement.
            node.LoadXml(provider.ToXElement(true, false).ToString());

            var loaded = new OMSProvider(node.DocumentElement);

            Assert.Equal("Prod", loaded.ProviderName);
            // DisplayName joins the host:port pairs with spaces, showing both hosts survived the
            // round trip.
            Assert.Equal("meta1:8561 meta2:8562", loaded.DisplayName);
            // The stored password is not the plain text; the loaded Password holds the stored
            // form, which Decrypt turns back into the original.
            Assert.NotEqual("secret", node.DocumentElement["Password"].InnerText);
            Assert.Equal("secret", GARRETRAEncryption.Decrypt(loaded.Password));
        }

        [Fact]
        public void ConnectFailsOverToNextHostAndTakesClusterTopology()
        {
            // a metadata server at 8562 that the cluster (GARRETRAMeta) does not list
            m_Repository.Write(string.Format(c_Objects, 1) + "<LogicalServer Id='A5TST000.M0000005' Name='Spare' ClassIdentifier='0217E202-B560-11DB-AD91-001083FF6836'><UsingComponents><ServerComponent Id='A5TST000.M0000006' Name='Spare Server'>" +
                "<SourceConnections><TCPIPConnection Id='A5TST000.M0000007' HostName='127.0.0.1' Port='8562'/></SourceConnections></ServerComponent></UsingComponents></LogicalServer>", user: c_Groups);
            var provider = new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth");
            // No server answers on the first pair's port, so Connect has to move on to the second
            // pair.
            provider.SetHostsAndPorts("127.0.0.1 127.0.0.1", "8560 8561");

            provider.Connect();

            Assert.True(provider.IsConnected);
            // After connecting, DisplayName holds just the one pair that served the login, not
            // both configured pairs.
            Assert.Equal("127.0.0.1:8561", provider.DisplayName);
            Assert.Equal("sasdemo", provider.UserName);
            Assert.Contains("State=\"ONLINE\"", provider.ServerStatus);
            provider.Disconnect();
            Assert.False(provider.IsConnected);

            // This server's port is not among the cluster's listed servers, yet connecting to it
            // still succeeds.
            var outside = new OMSProvider("127.0.0.1", "8562", "sasdemo", "pw", "DefaultAuth");
            outside.SetHostsAndPorts("127.0.0.1 127.0.0.1", "8562 8561");
            outside.Connect();
            Assert.True(outside.IsConnected);
        }

        [Fact]
        public void ConnectWithBadPasswordAsksForCredentialsAndRetries()
        {
            WriteRepository(1);
            var provider = new OMSProvider("127.0.0.1", "8561", "sasdemo", "wrong", "DefaultAuth");
            int asked = 0;
            // The handler takes its arguments by ref and replaces the wrong password; asked counts
            // how many times credentials were requested.
            provider.CredentialsNeeded += (object sender, ref CredentialsEventArgs e) => { asked++; e.Password = "pw"; };

            provider.Connect();

            // Exactly one prompt: the retry with the supplied password succeeds.
            Assert.Equal(1, asked);
            Assert.Equal("sasdemo", provider.UserName);
        }

        [Fact]
        public void BrowseBuildsFolderContentsAsXml()
        {
            var provider = Connect();
            // Query arguments are kind, name, id and path, as the Reports array below shows; for
            // the root, the id is null and the path is "/".
            var root = provider.GetObjects("OMFolder", new[] { "Root", "", null, "/" });
            Assert.Equal("/Shared Data", (string)Single(root, "Shared Data").Element("RootPath"));
            Assert.Equal("/sasdemo/My Folder", (string)Single(root, "My Folder").Element("RootPath"));

            string[] reports = { "OMFolder", "Reports", "A5TST000.F0000002", "/Shared Data/Reports" };
            // Archive is the only subfolder of Reports, so Single succeeds.
            Assert.Equal("Archive", (string)XElement.Parse(provider.GetObjects("OMFolder", reports).Single()).Element("Name"));
            Assert.Equal("GARRETRAApp", (string)Single(provider.GetObjects("StoredProcess", reports), "Sales SP").Element("Server"));
            // A source table is reported as server, library and table name joined by slashes.
            Assert.Equal("GARRETRAApp/Sales Lib/CLASS", (string)Single(provider.GetObjects("EGProject", reports), "Sales Project").Element("Sources").Element("Dataset"));
            // DataType is the part of PublicType after "InformationMap.".
            Assert.Equal("Relational", (string)Single(provider.GetObjects("InformationMap", reports), "Sales Map").Element("DataType"));
            Assert.Equal("Sales Lib", (string)Single(provider.GetObjects("OMDataset", reports), "CLASS").Element("Library"));
            Assert.Equal("OLAP App", (string)Single(provider.GetObjects("OMCube", reports), "Sales Cube").Element("Server"));
            Assert.Equal("A5TST000.R0000008", (string)Single(provider.GetObjects("Report", reports), "Sales Report").Element("ID"));
            Assert.Equal("A5TST000.R0000009", (string)Single(provider.GetObjects("Prompt", reports), "Region").Element("ID"));
        }

        [Fact]
        public void ServersLibrariesPeopleAndActions()
        {
            var provider = Connect();

            // Exactly one server is expected in this repository.
            XElement server = XElement.Parse(provider.GetObjects("Server", null).Single());
            Assert.Equal("App Workspace", (string)server.Element("LogicalName"));
            Assert.Equal("8591", (string)server.Element("Port"));
            Assert.Equal("DefaultAuth", (string)server.Element("AuthDomain"));
            Assert.Equal("Cache", (string)server.Element("LoginMode"));

            XElement library = XElement.Parse(provider.GetObjects("Library", new[] { "Server", "GARRETRAApp" }).Single());
            Assert.Equal("SALES", (string)library.Element("Libref"));
            Assert.Equal("/data/sales", (string)library.Element("Path"));
            // Options is property name, delimiter and default value, followed by a trailing space.
            Assert.Equal("ACCESS=READONLY ", (string)library.Element("Options"));

            Assert.Equal("SAS Demo", (string)Single(provider.GetObjects("User", null), "sasdemo").Element("DisplayName"));
            // Only Analysts is listed, although the repository also holds Admins, which has
            // GroupType ROLE.
            Assert.Equal(new[] { "Analysts" }, provider.GetObjects("Group", null).Select(g => (string)XElement.Parse(g).Element("Name")));

            // Action queries take Root, an empty name and the software component whose actions are
            // listed.
            XElement action = XElement.Parse(provider.GetObjects("Action", new[] { "Root", "", "Enterprise Guide" }).Single());
            Assert.Equal("ExportData", (string)action.Element("ProgID"));
            Assert.Equal("True", (string)action.Element("Authorized"));
        }

        [Fact]
        public void WriteAndDeleteFolderFileProjectLoginAndAction()
        {
            var provider = Connect();
            string[] reports = { "OMFolder", "Reports", "A5TST000.F0000002", "/Shared Data/Reports" };

            // The new folder's access list grants the test user read access only.
            provider.PutObject("OMFolder", "<OMFolder><Name>New</Name><ParentID>A5TST000.F0000003</ParentID>" +
                "<AccessList><User Name='sasdemo' ID='A5TST000.P0000001' Access='R'/></AccessList></OMFolder>");
            provider.PutObject("OMFile", "<File><Name>notes.txt</Name><ParentID>A5TST000.F0000002</ParentID></File>");
            provider.PutObject("EGProject", "<EGProject><Name>Q1</Name><ParentID>A5TST000.F0000002</ParentID><Sources><OMDataset>A5TST000.R0000004</OMDataset></Sources></EGProject>");
            // Adds the user's own login in the domain where the Analysts group already has one.
            provider.PutObject("Login", "<LOGIN><AuthDomain>OracleAuth</AuthDomain><Userid>other</Userid><Password>x</Password></LOGIN>");
            provider.PutObject("Action", "<Action><Name>My Task</Name><Type>Task</Type><ProgID>MyTask</ProgID><SoftwareComponent>Enterprise Guide</SoftwareComponent></Action>");
            // Writes are not visible through cached reads until Clear.
            provider.Clear();

            string[] archive = { "OMFolder", "Archive", "A5TST000.F0000003", "/Shared Data/Reports/Archive" };
            XElement folder = XElement.Parse(provider.GetObjects("OMFolder", archive).Single());
            string folderId = (string)folder.Element("ID");
            // Identities are asked for by object kind, name and the containing folder's id.
            XElement identity = XElement.Parse(provider.GetObjects("Identity", new[] { "OMFolder", "New", folderId }).Single());
            Assert.Equal("sasdemo", (string)identity.Element("Name"));
            Assert.Equal("R", (string)identity.Element("Access"));
            // Write access is refused because the access list grants only R.
            Assert.False(provider.CheckWriteAccess("Tree", folderId));
            Assert.Equal("notes.txt", (string)XElement.Parse(provider.GetObjects("OMFile", reports).Single()).Element("Name"));
            string projectId = (string)Single(provider.GetObjects("EGProject", reports), "Q1").Element("ID");
            // The user's own login now shadows the group's, so no Group element appears.
            Assert.DoesNotContain("<Group>", provider.GetObject("Login", new[] { "OracleAuth" }));
            // A Task-type action with no category is placed under Custom Tasks.
            Assert.Equal("Custom Tasks", (string)Single(provider.GetObjects("Action", new[] { "Root", "", "Enterprise Guide" }), "My Task").Element("Category"));

            // Archive still holds the folder New, so deleting Archive fails with FolderNotEmpty.
            var notEmpty = Assert.Throws<MetadataException>(() => provider.DeleteObject("OMFolder", new[] { "A5TST000.F0000003" }));
            Assert.Equal(eErrorCode.FolderNotEmpty, notEmpty.ErrorCode);
            provider.DeleteObject("OMFolder", new[] { folderId });
            provider.DeleteObject("EGProject", new[] { projectId });
            provider.DeleteObject("Login", new[] { "OracleAuth" });
            // Deleting the same login a second time raises no error.
            provider.DeleteObject("Login", new[] { "OracleAuth" });
            provider.DeleteObject("Action", new[] { (string)Single(provider.GetObjects("Action", new[] { "Root", "", "Enterprise Guide" }), "My Task").Element("ID") });
            provider.Clear();

            // With New gone, Archive has no subfolders, and the query returns null rather than an
            // empty list.
            Assert.Null(provider.GetObjects("OMFolder", archive));
            Assert.DoesNotContain(provider.GetObjects("EGProject", reports), p => p.Contains("Q1"));
            // With the user's login removed, the Analysts group's login is returned again.
            Assert.Contains("<Group>Analysts</Group>", provider.GetObject("Login", new[] { "OracleAuth" }));
            // Only the Export action from the repository remains.
            Assert.Single(provider.GetObjects("Action", new[] { "Root", "", "Enterprise Guide" }));
        }

        [Fact]
        public void PermissionChecksFollowAccessControlsAndParentFolders()
        {
            var provider = Connect();
            // Before the access change, Archive's contents are writable.
            Assert.True(provider.CheckWriteContentsAccess("A5TST000.F0000003"));
            // Supplying an ID makes PutObject update the existing Reports folder, giving Analysts
            // read access only.
            provider.PutObject("OMFolder", "<OMFolder><Name>Reports</Name><ID>A5TST000.F0000002</ID><ParentID>A5TST000.F0000001</ParentID>" +
                "<AccessList><Group Name='Analysts' ID='A5TST000.G0000001' Access='R'/></AccessList></OMFolder>");

            // Archive and the members of Reports take the restriction from their parent Reports,
            // while the root folder above Reports stays writable.
            Assert.True(provider.CheckReadAccess("Tree", "A5TST000.F0000003"));
            Assert.False(provider.CheckWriteAccess("Tree", "A5TST000.F0000003"));
            Assert.False(provider.CheckWriteAccess("ClassifierMap", "A5TST000.R0000001"));
            Assert.True(provider.CheckWriteAccess("Tree", "A5TST000.F0000001"));
            // An id that does not exist gives false rather than an exception.
            Assert.False(provider.CheckAuthorization("Read", "Tree", "A5TST000.NOSUCH01"));
        }

        [Fact]
        public void DiscoversWebApplicationAndServiceUris()
        {
            // Port 8080 matches the dashboard connection written in c_Objects.
            var provider = Connect(8080);
            // The URL joins the connection's protocol, host, port and Service with the Directive's
            // uri property; the Legacy component adds no entry.
            Assert.Equal(new[] { "http://127.0.0.1:8080/Dashboard/show.do" }, provider.URLsForWebApplication(OMSProvider.eWebApplication.BIDashboard));
            Assert.Equal("http://127.0.0.1:8080/Dashboard", provider.WebApplicationInformation(OMSProvider.eWebApplication.BIDashboard).Single()["URL"]);
            // The component name is spelled here exactly as the lookup expects.
            Assert.Equal(new Uri("http://127.0.0.1:8080/soap"), provider.GetSoftwareComponentURI("Web Infra Platfrm Soap Svcs", true));
            Assert.True(provider.HasWIP);
            // The WIP properties are key=value lines of the TextStore's text, separated by the
            // encoded newline.
            Assert.Equal("http://127.0.0.1/logon?app=eg", provider.GetWIPConfigurationProperty("logon.url"));
        }

        [Fact]
        public void LoginsComeFromMetadataOrThroughTheLoginRequiredEvent()
        {
            var provider = Connect();
            var manager = new AuthenticationManager(provider);
            // OracleAuth resolves to the Analysts group's login; a domain with no login gives
            // null.
            Assert.Equal("dbuser", manager.GetLogin("OracleAuth").Userid);
            Assert.Null(manager.GetLogin("TeradataAuth"));
            // Pairs are user id and domain; guest has no logins at all.
            Assert.Equal(Tuple.Create("sasdemo", "DefaultAuth"), HelperClasses.GetLoginsForUser(provider, "sasdemo").Single());
            Assert.Empty(HelperClasses.GetLoginsForUser(provider, "guest"));

            manager.LoginRequired += (s, e) => { e.Password = e.Name + "-pw"; };
            // The handler builds the password from the requested name, so "Oracle" yields
            // "Oracle-pw" and the login is marked Modified.
            Login login = manager.PromptLogin("Oracle", "Library", manager.GetLogin("OracleAuth"));
            Assert.Equal(Login.eState.Modified, login.Status);
            Assert.Equal("Oracle-pw", login.Password);
        }

        [Fact]
        public void OneTimePasswordSignsOnAndBuysASecurityToken()
        {
            using (var wip = new WipServer(null))
            {
                // The WIP server is registered with SoapServices before the repository is written
                // with its port.
                SoapServices.Register(wip);
                var provider = Connect(new Uri(wip.BaseUrl).Port);
                var manager = new AuthenticationManager(provider);

                // The one-time password is accepted by a second, separate provider.
                AuthToken otp = manager.GetOTP(null);
                Assert.Equal("sasdemo", otp.User);
                var second = new OMSProvider("127.0.0.1", "8561", otp.User, otp.Password, "DefaultAuth");
                second.Connect();
                Assert.Equal("sasdemo", second.UserName);

                AuthToken sts = manager.GetSTSToken();
                Assert.StartsWith("urn:uuid:", sts.User);
                Assert.False(sts.IsExpired);
                // A token that has not expired is returned again as the same instance.
                Assert.Same(sts, manager.GetSTSToken());
                var envelope = new SoapEnvelope();
                // The output filter writes the token's user into the wsse:Username header of the
                // envelope.
                manager.GetSecurityAssertion().CreateClientOutputFilter(null).ProcessMessage(envelope);
                Assert.Equal(sts.User, envelope.Header.GetElementsByTagName("wsse:Username")[0].InnerText);

                // After impersonating and reconnecting, Userid is the impersonated id while
                // UserName reports PUBLIC.
                provider.Impersonate("dbuser");
                provider.Connect();
                Assert.Equal("dbuser", provider.Userid);
                Assert.Equal("PUBLIC", provider.UserName);
            }
        }

        [Fact]
        public void TraceRecordsMetadataCalls()
        {
            var provider = Connect();
            // Only calls made between Start and Stop are recorded: the User query is logged as a
            // Person query, while the Group query after Stop is not logged.
            provider.Trace = eTraceCmd.Start;
            provider.GetObjects("User", null);
            provider.Trace = eTraceCmd.Stop;
            provider.GetObjects("Group", null);

            XElement trace = XElement.Parse(provider.TraceData);
            Assert.Equal("Person", (string)trace.Elements("GetMetadataObjects").Single().Element("ObjectClass"));
            // Clear empties the recorded calls.
            provider.Trace = eTraceCmd.Clear;
            Assert.Empty(XElement.Parse(provider.TraceData).Elements("GetMetadataObjects"));
        }

        [Fact]
        public void HostPortSetsCompareIntersectAndSubtract()
        {
            var a = new HostPortSet();
            // A single port applies to every host.
            a.Populate("meta1.example.com meta2", "8561");
            var b = new HostPortSet();
            b.Populate("meta2 META1", "8561");

            // Equal despite order and case, and the qualified name matches its short first label.
            Assert.True(a.SetsAreEqual(b));
            // Hosts keeps a's original spelling and order.
            Assert.Equal("meta1.example.com meta2", a.Hosts);
            b.Populate("meta3 meta2", "8561 8562");
            Assert.False(a.SetsAreEqual(b));
            // b now pairs meta3 with 8561 and meta2 with 8562, so no pair is shared and Difference
            // returns all of a.
            Assert.False(HostPortSet.Intersect(a, b));
            Assert.Equal("meta1.example.com:8561 meta2:8561", HostPortSet.Difference(a, b).DisplayString);
            // Three hosts cannot be paired with two ports.
            Assert.Throws<ArgumentException>(() => b.Populate("x y z", "1 2"));
        }

        [Fact]
        public void VersionCheckerGrantsAccessBySupportedVersion()
        {
            // The same kind gives Write, Read or None depending on usage version; an unknown kind
            // gives None.
            Assert.Equal(VersionChecker.eAccess.Write, new VersionChecker("p", "EGProject", "id", "1000000").AccessAllowed);
            Assert.Equal(VersionChecker.eAccess.Read, new VersionChecker("p", "EGProject", "id", "1010000").AccessAllowed);
            Assert.Equal(VersionChecker.eAccess.None, new VersionChecker("p", "EGProject", "id", "2000000").AccessAllowed);
            Assert.Equal(VersionChecker.eAccess.None, new VersionChecker("p", "Unknown", "id", "1000000").AccessAllowed);
            // The one-argument form reports the kind's usage version, matching the Cube written in
            // c_Objects.
            Assert.Equal("5000000", new VersionChecker("OMCube").UsageVersion);
        }

        [Fact]
        public void OMSObjectParsesAndFindsAttributesByPath()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<GARRETRALibrary Id='L1' Name='Lib'><UsingPackages><DatabaseSchema Id='S1' Name='S' SchemaName='dbo'/></UsingPackages>" +
                "<Properties><Property Name='p' PropertyName='DSN' DefaultValue='sales'/></Properties><Extensions><Extension Name='AssignMode' Value='2'/></Extensions></GARRETRALibrary>");
            var lib = new OMSObject(doc.DocumentElement);

            // A "class=" segment selects an association by element name; a plain segment matches
            // Name, PropertyName or an extension's Name; "/" works like "\", and no match gives
            // null.
            Assert.Equal("dbo", lib.GetAttributeFromPath("UsingPackages\\class=DatabaseSchema\\SchemaName"));
            Assert.Equal("dbo", lib.GetAttributeFromPath("UsingPackages/S/SchemaName"));
            Assert.Null(lib.GetAttributeFromPath("UsingPackages\\class=Directory\\SchemaName"));
            Assert.Equal("sales", lib.GetAttributeFromPath("Properties\\DSN\\DefaultValue"));
            Assert.Equal("2", lib.GetAttributeFromPath("Extensions\\AssignMode\\Value"));
            // ToXML writes associated objects as Objref references.
            Assert.Contains("Objref=\"S1\"", lib.ToXML());
        }
    }
}
