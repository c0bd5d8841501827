/*
 * Checks folder search, saved searches and the DirectoryService facade against the folders of
 * c_Objects, written into a new Repository for each test. Remote-style calls go through
 * Invoker.CallMethod, and LoggedIn takes the service that those calls put in the session cache and
 * logs it in. Searches report through SearchResultsReady from another thread, so Run collects the
 * events and waits for completion. Dispose drops the cached service and restores XDG_CONFIG_HOME,
 * so saved searches and logins stay with one test.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities.RMP;
using Xunit;

namespace Tests.ECDirectory
{
    /// <summary>
    /// Folder search and saved searches over a folder tree the test writes into the metadata repository stand-in, and
    /// DirectoryService, the RMP facade over it, called through the Invoker as the remote side calls it.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting and the servers' workspace pools are process-wide
    public class DirectoryServiceTests : IDisposable
    {
        /// <summary>
        /// Sales and Marketing share a parent and Archive sits under Sales; Archive and Old Sales
        /// were created in 2020 and the rest in 2024, and Campaign carries 'Sales' only in its
        /// description.
        /// </summary>
        private const string c_Objects = @"<Tree Id='A5TST000.F0000002' Name='Sales' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='01Jan2024:10:00:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree><Members>
 <ClassifierMap Id='A5TST000.R0000001' Name='Sales Summary' PublicType='StoredProcess' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='01Jan2024:10:00:00' UsageVersion='2000000'/>
 <ClassifierMap Id='A5TST000.R0000002' Name='Sales Project' PublicType='Project.EG' TransformRole='Project' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='01Jan2024:10:00:00' UsageVersion='1000000'/>
 <Transformation Id='A5TST000.R0000003' Name='Sales Map' PublicType='InformationMap.Relational' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='01Jan2024:10:00:00' UsageVersion='1000000'/>
</Members></Tree>
<Tree Id='A5TST000.F0000003' Name='Archive' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2020:10:00:00' MetadataUpdated='01Jan2020:10:00:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000002'/></ParentTree><Members>
 <ClassifierMap Id='A5TST000.R0000004' Name='Old Sales' PublicType='StoredProcess' MetadataCreated='15Jun2020:10:00:00' MetadataUpdated='15Jun2020:10:00:00' UsageVersion='2000000'/>
</Members></Tree>
<Tree Id='A5TST000.F0000004' Name='Marketing' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='01Jan2024:10:00:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree><Members>
 <ClassifierMap Id='A5TST000.R0000005' Name='Campaign' Desc='Sales push' PublicType='StoredProcess' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='01Jan2024:10:00:00' UsageVersion='2000000'/>
</Members></Tree>";

        /// <summary>
        /// The type filter names folders, stored processes and EG projects, so the information map
        /// Sales Map never matches with it.
        /// </summary>
        private const string c_Types = "<Types><Type>GARRETRA.EC.Directory.Model.OMFolder</Type><Type>GARRETRA.EC.Directory.Model.StoredProcess</Type>"
                                       + "<Type>GARRETRA.EC.Directory.Model.EGProject</Type></Types>";

        private readonly Repository m_Repository = new Repository();
        private readonly string m_AppData = Path.Combine(Path.GetTempPath(), "appdata-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved before the constructor overrides it, so Dispose can put it back.
        /// </summary>
        private readonly string m_OldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        private DirectoryService m_Service;

        public DirectoryServiceTests()
        {
            m_Repository.Write(c_Objects);
            // the user's application data folder (Mono takes it from XDG_CONFIG_HOME)
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_AppData);
        }

        public void Dispose()
        {
            m_Repository.Dispose();
            if (m_Service != null)
            {
                m_Service.Dispose();
                // Drops the disposed service from the session cache so it is not reused.
                GARRETRA.EC.Utilities.Util.CurrentSession.AddCachedObject(typeof(DirectoryService).FullName, null);
            }
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", m_OldAppData);
            if (System.IO.Directory.Exists(m_AppData))
                System.IO.Directory.Delete(m_AppData, true);
        }

        /// <summary>An RMP call of the session's DirectoryService, as the remote side sends it.</summary>
        private static string Call(string method, string arguments = "")
        {
            // The method name goes in the method attribute and the arguments go in as child
            // elements; Decoder.GetObject turns the encoded answer back into an object.
            return Invoker.CallMethod(string.Format("<Call class='GARRETRA.EC.Directory.DirectoryService' method='{0}'>{1}</Call>", method, arguments));
        }

        /// <summary>The session's DirectoryService, created by the first call that names it, then logged in on the repository.</summary>
        private DirectoryService LoggedIn()
        {
            // The first call creates the service, which is not yet connected.
            Assert.Equal("False", Connection().Element("IsConnected").Value);
            m_Service = (DirectoryService)GARRETRA.EC.Utilities.Util.CurrentSession.GetCachedObject(typeof(DirectoryService).FullName);
            // LoginWith answers with the user name it logged in as.
            Assert.Equal("sasdemo", m_Service.LoginWith(new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth")));
            return m_Service;
        }

        private static XElement Connection()
        {
            return XElement.Parse((string)Decoder.GetObject(Call("GetConnectionProperties")));
        }

        /// <summary>Runs a search and returns the names it reported once it said it was complete.</summary>
        private static List<string> Run(System.Action<EventHandler<SearchResultsReadyEventArgs>> subscribe, System.Action start, int expected)
        {
            // Results arrive on another thread, so they are gathered in a concurrent queue.
            var found = new ConcurrentQueue<string>();
            var complete = new ManualResetEventSlim();
            subscribe((sender, e) =>
            {
                foreach (Base item in e.Results)
                    found.Enqueue(item.GetType().Name + ":" + item.Name);
                if (e.SearchComplete)
                    complete.Set();
            });
            start();
            // Waits up to 10 seconds for an event that has SearchComplete set.
            Assert.True(complete.Wait(10000), "search did not complete");
            // the worker's progress reports are posted, so they may land just after the completion
            SpinWait.SpinUntil(() => found.Count >= expected, 2000);
            // If fewer than expected arrive within 2 seconds, the short list is returned and the
            // caller's assertion fails; ordinal sorting makes the list independent of report
            // order.
            return found.OrderBy(n => n, StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void SearchReportsMatchingObjectsOfTheFolderTree()
        {
            DirectoryService service = LoggedIn();

            List<string> found = Run(h => service.SearchResultsReady += h,
                () => service.Search("<Search SearchName='sales' Locations='/'>" + c_Types + "</Search>", false), 4);

            // 'sales' matches names containing it in any case, across Sales and its subfolder
            // Archive; the type filter leaves out Sales Map, and Campaign is left out because
            // descriptions are not searched.
            Assert.Equal(new[] { "EGProject:Sales Project", "OMFolder:Sales", "StoredProcess:Old Sales", "StoredProcess:Sales Summary" }, found);

            // a new login, with the security options asked for, releases the old broker, and the next search runs on the new one
            Broker old = service.Broker;
            // Asks for Kerberos with a service principal name, and the new broker's provider
            // carries all three values.
            Assert.Equal("sasdemo", service.Login("127.0.0.1", "8561", "sasdemo", "pw", "Kerberos", "SAS/meta.example", "Kerberos"));
            Assert.False(old.OMSProvider.IsConnected);
            Assert.Equal(new object[] { OMSProvider.eSecurityPackage.Kerberos, "SAS/meta.example", "Kerberos" },
                new object[] { service.Broker.OMSProvider.SecurityPackage, service.Broker.OMSProvider.ServicePrincipalName, service.Broker.OMSProvider.SecurityPackageList });
            // The second search, run with true, gives the same four results on the new broker.
            Assert.Equal(found, Run(h => service.SearchResultsReady += h, () => service.Search("<Search SearchName='sales' Locations='/'>" + c_Types + "</Search>", true), 4));
            old = service.Broker;
            // LoginAs also replaces the broker and disconnects the previous one.
            Assert.Equal("sasdemo", service.LoginAs("sasdemo", "127.0.0.1", "8561", "sasdemo", "pw"));
            Assert.False(old.OMSProvider.IsConnected);
        }

        [Fact]
        public void SearchRulesNarrowTheResults()
        {
            m_Repository.Connect();
            // Each case runs on its own Search over the broker connected above. Quoting 'sales'
            // keeps only the folder named exactly Sales, and leaving out subfolders drops Old
            // Sales from Archive. Campaign matches through its description 'Sales push'. The 2020
            // range, passed as DateTime.ToBinary values, keeps Archive and Old Sales.
            Func<string, int, List<string>> run = (xml, expected) =>
            {
                using (var search = new Search(m_Repository.Broker))
                    return Run(h => search.SearchResultsReady += h, () => search.StartSearch(xml, false), expected);
            };

            // quotes ask for the exact name
            Assert.Equal(new[] { "OMFolder:Sales" }, run("<Search SearchName='\"sales\"'>" + c_Types + "</Search>", 1));
            // a location (the folder itself included) without its subfolders
            Assert.Equal(new[] { "EGProject:Sales Project", "OMFolder:Sales", "StoredProcess:Sales Summary" },
                run("<Search SearchName='sales' Locations='Shared Data/Sales' IncludeSubfolders='False'>" + c_Types + "</Search>", 3));
            // descriptions count when asked for; several terms split at ';'
            Assert.Equal(new[] { "StoredProcess:Campaign", "StoredProcess:Old Sales", "StoredProcess:Sales Summary" },
                run("<Search SearchName='sales' IncludeDescription='True'><Types><Type>GARRETRA.EC.Directory.Model.StoredProcess</Type></Types></Search>", 3));
            // 'old s*' picks Old Sales and 'camp' picks Campaign; Sales Summary matches neither
            // term.
            Assert.Equal(new[] { "StoredProcess:Campaign", "StoredProcess:Old Sales" }, run("<Search SearchName='old s*;camp'>" + c_Types + "</Search>", 2));
            // a range of creation dates
            Assert.Equal(new[] { "OMFolder:Archive", "StoredProcess:Old Sales" },
                run(string.Format("<Search SearchName='*' DateRange='Specify' DateFrom='{0}' DateTo='{1}'>{2}</Search>",
                    new DateTime(2020, 1, 1).ToBinary(), new DateTime(2020, 12, 31).ToBinary(), c_Types), 2));
        }

        [Fact]
        public void SavedSearchesAreWrittenUnderApplicationDataAndReadBack()
        {
            using (var search = new Search(m_Repository.Connect()))
            {
                Assert.Empty(search.SavedSearches); // none saved yet

                var searches = new Dictionary<string, string>
                {
                    { "My sales", "<Search SearchName='sales' Locations='/'/>" },
                    { "2020 (old)", "<Search SearchName='old*' DateRange='Specify'/>" }
                };
                // Writes the map of names to search XML into Search.xml under the application data
                // folder taken from XDG_CONFIG_HOME.
                search.SaveSearches(searches);

                Assert.True(System.IO.File.Exists(Path.Combine(m_AppData, "SAS", "SharedSettings", "6.1", "Search.xml")));
                // A second Search reads the file back, including names with spaces and
                // parentheses.
                using (var again = new Search(m_Repository.Broker))
                    Assert.Equal(searches.OrderBy(p => p.Key), again.SavedSearches.OrderBy(p => p.Key));
            }
        }

        [Fact]
        public void DirectoryServiceAnswersItsCallableMethodsThroughTheInvoker()
        {
            // The login connects the broker, so the connection properties report host, port and
            // user.
            LoggedIn();

            XElement connection = Connection();
            Assert.Equal("True", connection.Element("IsConnected").Value);
            Assert.Equal("127.0.0.1", connection.Element("HostName").Value);
            Assert.Equal("8561", connection.Element("Port").Value);
            Assert.Equal("sasdemo", connection.Element("UserName").Value);

            var servers = (GARRETRA.EC.Directory.TransferObjects.WorkspaceServer[])Decoder.GetObject(Call("GetWorkspaceServers"));
            // Both servers of the repository, in this order, with their host names.
            Assert.Equal(new[] { "GARRETRAApp 127.0.0.1", "local localhost" }, servers.Select(s => s.Name + " " + s.HostName));

            string userLibrary = (string)Decoder.GetObject(Call("GetUserLibraryName", "<serverName>GARRETRAApp</serverName>"));
            // UL followed by six upper-case letters or digits.
            Assert.Matches("^UL[A-Z0-9]{6}$", userLibrary);

            // libraries and their datasets are listed through OLE DB, which Mono lacks
            var libraries = Assert.Throws<TargetInvocationException>(() => Call("GetLibraries", "<serverName>GARRETRAApp</serverName>"));
            // Exceptions from the called method come back wrapped in TargetInvocationException,
            // and the SDSException wraps a NotImplementedException.
            Assert.IsType<SDSException>(libraries.InnerException);
            Assert.IsType<NotImplementedException>(libraries.InnerException.InnerException);
            var datasets = Assert.Throws<TargetInvocationException>(() => Call("GetDatasets", "<serverName>GARRETRAApp</serverName><libraryName>WORK</libraryName>"));
            Assert.IsType<SDSException>(datasets.InnerException);
        }

        [Fact]
        public void ClearRereadsObjectsFromTheRepository()
        {
            DirectoryService service = LoggedIn();
            var sales = (OMFolder)service.Broker.GetObject("/Shared Data/Sales(Folder)");
            Assert.Equal(new[] { "Archive" }, sales.OMFolders.Select(f => f.Name));

            sales.CreateChildFolder("Q1");
            // The new folder stays hidden because the folder's children are cached.
            Assert.Equal(new[] { "Archive" }, sales.OMFolders.Select(f => f.Name));
            // Clear with a folder's SBIP rereads that folder from the repository.
            service.Clear("/Shared Data/Sales(Folder)");
            Assert.Equal(new[] { "Archive", "Q1" }, sales.OMFolders.Select(f => f.Name).OrderBy(n => n));

            ((OMFolder)service.Broker.Root.OMFolders["Shared Data"]).CreateRootFolder("Team");
            Assert.False(service.Broker.Root.OMFolders.Contains("Team"));
            // An empty path clears from the root, so the new root folder appears.
            service.Clear("");
            Assert.True(service.Broker.Root.OMFolders.Contains("Team"));
        }

        [Fact]
        public void DirectoryServiceRefusesBadLoginsAndUnknownServers()
        {
            Call("GetConnectionProperties");
            m_Service = (DirectoryService)GARRETRA.EC.Utilities.Util.CurrentSession.GetCachedObject(typeof(DirectoryService).FullName);
            // Before any login, Search and Clear raise InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => m_Service.Search("<Search/>", false));
            Assert.Throws<InvalidOperationException>(() => m_Service.Clear(""));

            // A wrong password raises MetadataException and leaves the service disconnected.
            Assert.Throws<MetadataException>(() => m_Service.Login("127.0.0.1", "8561", "sasdemo", "wrong"));
            Assert.Equal("False", Connection().Element("IsConnected").Value);

            // named apart: the comment service of a provider name, once set up, is shared by later managers
            m_Service.LoginWith(new OMSProvider("127.0.0.1", "8561", "sasdemo", "pw", "DefaultAuth") { ProviderName = "No middle tier" });
            // An unknown server name is refused with ArgumentException, which arrives wrapped by
            // the Invoker.
            var unknown = Assert.Throws<TargetInvocationException>(() => Call("GetLibraries", "<serverName>Nowhere</serverName>"));
            Assert.IsType<ArgumentException>(unknown.InnerException);
            unknown = Assert.Throws<TargetInvocationException>(() => Call("GetUserLibraryName", "<serverName>Nowhere</serverName>"));
            Assert.IsType<ArgumentException>(unknown.InnerException);
            // comments need the WIP middle tier, which this repository does not register
            Assert.Throws<InvalidOperationException>(() => m_Service.GetCommentManager());
        }
    }
}
