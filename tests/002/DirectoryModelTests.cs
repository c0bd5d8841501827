/*
 * Exercises the directory model end to end. Each test writes c_Objects into a new Repository,
 * connects a Broker to it, and works through its servers against a temporary folder that Dispose
 * deletes. The tests cover the metadata folder tree, workspace pooling and logging, server files
 * and folders, MVS path naming, binary and text transfers with progress and cancel, the
 * FileProvider store, naming and validation rules, and the action authorization map. Changes to
 * SystemSettings and to the static Action map are undone in finally blocks because they outlive a
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities;
using Xunit;
using ModelFile = GARRETRA.EC.Directory.Model.File;

namespace Tests.ECDirectory
{
    /// <summary>
    /// The directory model as the programs join it: a Broker over an OMSProvider connected to a repository file the
    /// test writes, its servers giving workspaces of the IOM stand-in working on a folder the test makes.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting and the servers' workspace pools are process-wide
    public class DirectoryModelTests : IDisposable
    {
        /// <summary>
        /// A Reports folder holding one member for each of five PublicType values, which the tree
        /// test expects as StoredProcess, EGProject, InformationMap, Report and Dashboard, plus a
        /// software component with one application action.
        /// </summary>
        private const string c_Objects = @"<Tree Id='A5TST000.F0000002' Name='Reports' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree><Members>
 <ClassifierMap Id='A5TST000.R0000001' Name='Sales SP' PublicType='StoredProcess' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='2000000'><ComputeLocations><ServerContext ObjRef='A5TST000.W0000001'/></ComputeLocations></ClassifierMap>
 <ClassifierMap Id='A5TST000.R0000002' Name='Sales Project' PublicType='Project.EG' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' TransformRole='Project' UsageVersion='1000000'/>
 <Transformation Id='A5TST000.R0000003' Name='Sales Map' PublicType='InformationMap.Relational' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'/>
 <Transformation Id='A5TST000.R0000008' Name='Sales Report' PublicType='Report' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'/>
 <Transformation Id='A5TST000.R0000009' Name='Sales Board' PublicType='Report.Component' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'/>
</Members></Tree>
<SoftwareComponent Id='A5TST000.E0000001' Name='Enterprise Guide'><SoftwareTrees><Tree Id='A5TST000.E0000002' Name='ApplicationActions'>
 <Members><ApplicationAction Id='A5TST000.E0000003' Name='Export' ActionIdentifier='ExportData' ActionType='Feature'/></Members></Tree></SoftwareTrees></SoftwareComponent>";

        private readonly Repository m_Repository = new Repository();
        /// <summary>
        /// A unique name per test instance, so tests do not share files.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "ecdir-" + Guid.NewGuid().ToString("N"));

        public DirectoryModelTests()
        {
            // Written before any Connect, so every Broker a test connects sees these objects.
            m_Repository.Write(c_Objects);
            System.IO.Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            m_Repository.Dispose();
            // The delete is recursive because tests leave files and subfolders behind.
            System.IO.Directory.Delete(m_Folder, true);
        }

        private Server App()
        {
            // Connects a Broker through the repository and picks the server named GARRETRAApp from
            // its root.
            return (Server)m_Repository.Connect().Root.Servers["GARRETRAApp"];
        }

        private string Local(string name, string text)
        {
            // Writes the text to a file in the test folder and returns its full path.
            string path = Path.Combine(m_Folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void ObjectTreeBrowsesCreatesRenamesAndDeletesFolders()
        {
            string content = Path.Combine(m_Folder, "content");
            // The File content service keeps folder content under FileURI; both settings are
            // process-wide, so the finally resets them.
            SystemSettings.Set("Directory.ContentService", "File");
            SystemSettings.Set("Directory.FileURI", content);
            try
            {
                Broker broker = m_Repository.Connect();

                Assert.True(broker.Root.Servers.Contains("GARRETRAApp"));
                Assert.True(broker.Root.Servers.Contains("local"));
                var shared = (OMFolder)broker.Root.OMFolders["Shared Data"];
                var reports = (OMFolder)broker.GetObject("/Shared Data/Reports(Folder)");
                // The metadata-server SBIP, the Root: full name and the same name with a leading
                // slash all resolve to the very instance that the short SBIP gave.
                Assert.Same(reports, broker.GetObject("SBIP://METASERVER/Shared Data/Reports(Folder)"));
                Assert.Same(reports, broker.GetObject("Root:/OMFolders/Shared Data/OMFolders/Reports"));
                Assert.Same(reports, broker.GetObject("/Root:/OMFolders/Shared Data/OMFolders/Reports"));
                Assert.Equal("/Shared Data/Reports(Folder)", reports.SBIP);
                Assert.IsType<StoredProcess>(reports.StoredProcesses["Sales SP"]);
                Assert.IsType<EGProject>(reports.EGProjects["Sales Project"]);
                Assert.IsType<InformationMap>(reports.InformationMaps["Sales Map"]);
                Assert.IsType<Report>(reports.Reports["Sales Report"]);
                Assert.IsType<Dashboard>(reports.Dashboards["Sales Board"]);

                // CreateRootFolder returns the name to look up, and the broker's Root lists the
                // new folder only after Refresh.
                string team = shared.CreateRootFolder("Team");
                broker.Refresh();
                var teamFolder = (OMFolder)broker.Root.OMFolders[team];
                string child = teamFolder.CreateChildFolder("Q1");
                teamFolder.Refresh();
                var q1 = (OMFolder)teamFolder.OMFolders[child];
                System.IO.Directory.CreateDirectory(Path.Combine(content, "Team", "Q1"));
                q1.Name = "Q2";
                q1.Update();
                teamFolder.Refresh();
                // After the rename and a Refresh, the parent lists only the new name, and the SBIP
                // follows it.
                Assert.Equal(new[] { "Q2" }, teamFolder.OMFolders.Select(f => f.Name));
                Assert.Equal("/Team/Q2(Folder)", ((OMFolder)teamFolder.OMFolders["Q2"]).SBIP);

                // Deleting through the broker and refreshing the parent leaves it with no child
                // folders.
                broker.DeleteObject((Base)teamFolder.OMFolders["Q2"]);
                teamFolder.Refresh();
                Assert.Empty(teamFolder.OMFolders);
            }
            finally
            {
                SystemSettings.Reset("Directory.ContentService");
                SystemSettings.Reset("Directory.FileURI");
            }
        }

        [Fact]
        public void WorkspaceSessionsComeFromThePoolAndLogTheirSubmits()
        {
            Server server = App();

            GARRETRAWorkspace ws = server.GetWorkspace();
            Assert.True(server.IsConnected);
            ws.Submit("data a;\r\n  x = 1;\r\nrun;");
            // Splitting on CRLF with empty entries dropped leaves one string per log line, so
            // three submitted lines give three entries.
            string[] log = ws.GetLog().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(3, log.Length);
            Assert.StartsWith("s 1", log[0]);
            Assert.EndsWith(" data a;", log[0]);
            Assert.EndsWith(" run;", log[2]);

            // The naming options are applied as an options statement, which therefore shows in the
            // log.
            ws.SetGARRETRANamingOptions("V7", "COMPATIBLE");
            Assert.Contains("options validvarname=V7 validmemname=COMPATIBLE;", ws.GetLog());
            server.ReturnWorkspace(ws);
            // A returned workspace is the one handed out next, so the pool reuses the session.
            Assert.Same(ws, server.GetWorkspace());
            // Returned again so the workspace is back in the pool before the library and
            // disconnect steps.
            server.ReturnWorkspace(ws);

            // the libref is assigned; the library list it then refreshes goes through OLE DB, which Mono lacks
            Assert.Throws<SDSException>(() => server.AssignLibrary("MYLIB", "BASE", m_Folder, ""));
            // Removed through the data service because AssignLibrary threw after assigning it.
            ws.DataService.DeassignLibref("MYLIB");

            // ServerBinding finds the server by name on the broker and connects it; an unknown
            // name is refused with ArgumentException.
            using (var binding = new ServerBinding("GARRETRAApp", m_Repository.Broker))
                Assert.True(binding.Server.IsConnected);
            Assert.Throws<ArgumentException>(() => new ServerBinding("Nowhere", m_Repository.Broker));

            server.Disconnect();
            Assert.False(server.IsConnected);
            // After Disconnect, the workspace handed out earlier no longer accepts submits.
            Assert.ThrowsAny<Exception>(() => ws.Submit("run;"));
        }

        [Fact]
        public void ServerFoldersListCreateRenameAndDeleteFiles()
        {
            Server server = App();
            Local("data.csv", "a,b\n");
            // FolderRoot points the server's Folder at the temporary folder, which holds only
            // data.csv at this point.
            server.FolderRoot = m_Folder;

            Folder root = server.Folder;
            Assert.Equal(m_Folder, root.Path);
            Assert.Equal(new[] { "data.csv" }, root.Files.Select(f => f.Name));
            // CreateChildFolder returns the name, and the new child shows in Folders only after
            // Refresh.
            string sub = root.CreateChildFolder("sub");
            root.Refresh();
            var subFolder = (Folder)root.Folders[sub];
            ModelFile file = subFolder.CreateFile("new.sas");
            Assert.True(System.IO.File.Exists(Path.Combine(m_Folder, "sub", "new.sas")));
            file.Name = "renamed.sas";
            file.Update();
            Assert.True(System.IO.File.Exists(Path.Combine(m_Folder, "sub", "renamed.sas")));
            // Deletion through the broker removes the file and then the emptied folder from disk.
            m_Repository.Broker.DeleteObject(file);
            Assert.False(System.IO.File.Exists(Path.Combine(m_Folder, "sub", "renamed.sas")));
            m_Repository.Broker.DeleteObject(subFolder);
            Assert.False(System.IO.Directory.Exists(Path.Combine(m_Folder, "sub")));

            GARRETRAWorkspace ws = server.GetWorkspace();
            try
            {
                // Unix paths join with a single slash even when the parent ends in one; an MVS
                // parent ending in '*' gets the member in place of the wildcard.
                Assert.Equal("/a/b/c", ws.FileService.MakePath("/a/b/", "c"));
                Assert.Equal("USER.DATA.M1", ws.FileService.MakePath("USER.DATA.*", "M1"));
                Assert.Equal(m_Folder, ws.FileService.ResolveRootPath(m_Folder));
                Assert.Throws<InvalidOperationException>(() => ws.FileService.GetBoundLibraries(m_Folder));
            }
            finally
            {
                // Returned in finally, so a failed assertion does not keep the pooled workspace
                // out.
                server.ReturnWorkspace(ws);
            }
        }

        [Fact]
        public void MvsFileServiceNamesPdsMembersInParentheses()
        {
            var iom = new RecordingFileService();
            // Built directly on RecordingFileService, so each IOM call is captured as text instead
            // of being run.
            var fs = new GARRETRAFileService(iom, Server.eFileSystem.MVS, TimeSpan.Zero);

            fs.RenameFile("USER.SAS/OLD", "USER.SAS/NEW");
            fs.Delete("USER.SAS/OLD");
            fs.Delete("USER.PLAIN");
            fs.Delete("USER.SAS/KEEP", false);

            // Slash-separated MVS names become DSN(MEMBER) for rename and delete, a name with no
            // slash passes unchanged, and Delete with false keeps the slash form as given.
            Assert.Equal(new[] { "rename USER.SAS(OLD) USER.SAS(NEW)", "delete USER.SAS(OLD)", "delete USER.PLAIN", "delete USER.SAS/KEEP" }, iom.Calls);
        }

        [Fact]
        public void FilesTravelBetweenPcAndServerInBothModes()
        {
            Server server = App();
            // 70000 bytes following i*7 truncated to a byte, so a dropped, repeated or reordered
            // piece changes the comparison.
            byte[] bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            string binary = Path.Combine(m_Folder, "in.bin");
            System.IO.File.WriteAllBytes(binary, bytes);
            string remoteBinary = Path.Combine(m_Folder, "remote.bin");

            // A binary put writes the bytes unchanged to the server path, which here is a file in
            // the same temporary folder.
            server.PutFile(remoteBinary, binary, Server.eTransferMode.Binary);
            Assert.Equal(bytes, System.IO.File.ReadAllBytes(remoteBinary));
            string back = Path.Combine(m_Folder, "back.bin");
            server.GetFile(remoteBinary, back, Server.eTransferMode.Binary);
            Assert.Equal(bytes, System.IO.File.ReadAllBytes(back));
            string copy = Path.Combine(m_Folder, "copy.bin");
            // A server-to-server copy with the same server as both source and destination.
            server.TransferFile(copy, server, remoteBinary, Server.eTransferMode.Binary);
            Assert.Equal(bytes, System.IO.File.ReadAllBytes(copy));
            // The partial fetch stops at 40000 bytes, so only the head of the file arrives.
            string head = server.GetTempPartialFile(remoteBinary, Server.eTransferMode.Binary, "bin", 40000);
            Assert.Equal(bytes.Take(40000), System.IO.File.ReadAllBytes(head));
            System.IO.File.Delete(head);

            string text = Local("in.txt", "line 1\r\nline 2\r\nline 3\r\n");
            string remoteText = Path.Combine(m_Folder, "remote.txt");
            server.PutFile(remoteText, text, Server.eTransferMode.Text);
            // Text mode writes LF line ends on the Unix server and turns them back into CRLF on
            // the way down.
            Assert.Equal("line 1\nline 2\nline 3\n", System.IO.File.ReadAllText(remoteText));
            string temp = server.GetTempFile(remoteText, Server.eTransferMode.Text, "txt");
            Assert.Equal(GARRETRA.EC.Utilities.Util.CurrentSession.TempFolderPath, Path.GetDirectoryName(temp));
            Assert.Equal("line 1\r\nline 2\r\nline 3\r\n", System.IO.File.ReadAllText(temp));
            // For text the limit counts lines: 2 gives the first two lines without the final line
            // end.
            string partial = server.GetTempPartialFile(remoteText, Server.eTransferMode.Text, ".txt", 2);
            Assert.Equal("line 1\r\nline 2", System.IO.File.ReadAllText(partial));
            // PutTempFile returns a fileref name, and PathFromFileref turns it back into the
            // server path that holds the uploaded bytes.
            string fileref = server.PutTempFile(binary, Server.eTransferMode.Binary);
            Assert.Equal(bytes, System.IO.File.ReadAllBytes(server.PathFromFileref(fileref)));
            System.IO.File.Delete(temp);
            System.IO.File.Delete(partial);
        }

        [Fact]
        public void TransferReportsProgressAndCancelRemovesThePartialFile()
        {
            Server server = App();
            string text = Local("in.txt", new string('x', 100) + "\r\n");
            string remote = Path.Combine(m_Folder, "remote.txt");
            var seen = new List<long>();
            // Getting and returning the workspace puts it next in the pool, so the following
            // PutFile runs on it with the handler set below.
            GARRETRAWorkspace ws = server.GetWorkspace();
            server.ReturnWorkspace(ws);

            ws.FileService.TransferProgressEventHandler = e => seen.Add(e.BytesSoFar);
            server.PutFile(remote, text, Server.eTransferMode.Text);
            // 100 'x' characters plus CRLF give 102 bytes, reported in a single progress event.
            Assert.Equal(new long[] { 102 }, seen);

            // The handler cancels on the first event and leaves deleteFileOnCancel at its default,
            // so each destination is removed.
            ws.FileService.TransferProgressEventHandler = e => e.CancelFlag = true;
            System.IO.File.Delete(remote);
            server.PutFile(remote, text, Server.eTransferMode.Text);
            Assert.False(System.IO.File.Exists(remote));
            server.PutFile(remote, text, Server.eTransferMode.Binary);
            Assert.False(System.IO.File.Exists(remote));
            // The cancelled puts left no remote file, so one is copied in for the download.
            System.IO.File.Copy(text, remote);
            string back = Path.Combine(m_Folder, "back.txt");
            server.GetFile(remote, back, Server.eTransferMode.Binary);
            Assert.False(System.IO.File.Exists(back));
        }

        [Fact]
        public void BinaryGetOfAMissingServerFileFailsAndLeavesNoLocalFile()
        {
            string back = Path.Combine(m_Folder, "back.bin");
            // The failure surfaces as SDSException, and no back.bin is left on the PC.
            Assert.Throws<SDSException>(() => App().GetFile(Path.Combine(m_Folder, "missing.bin"), back, Server.eTransferMode.Binary));
            Assert.False(System.IO.File.Exists(back));
        }

        [Fact]
        public void FileProviderKeepsObjectsAcrossSave()
        {
            var provider = new FileProvider();
            provider.PutObject("Library", "<?xml version='1.0'?><Library><Name>Mine</Name><Libref>MINE</Libref></Library>");
            provider.PutObject("Library", "<Library><Name>Other</Name><Libref>OTH</Libref></Library>");
            // A second Library under the name Other, put after the first.
            provider.PutObject("Library", "<Library><Name>Other</Name><Libref>OTH2</Libref></Library>");
            string otherId = XmlId(provider.GetObject("Library", new[] { "Other" }));
            provider.DeleteObject("Library", new[] { otherId });
            // No object named Other remains after deleting the ID that the lookup by name gave.
            Assert.Null(provider.GetObject("Library", new[] { "Other" }));

            string file = Path.Combine(m_Folder, "objects.xml");
            using (var writer = new XmlTextWriter(file, Encoding.UTF8))
                provider.Save(writer);
            var doc = new XmlDocument();
            doc.Load(file);
            var loaded = new FileProvider(doc);

            // Listing under the keys Root and an empty string finds exactly one library after the
            // reload, the one with libref MINE.
            string mine = loaded.GetObjects("Library", new[] { "Root", "" }).Single();
            Assert.Contains("<Libref>MINE</Libref>", mine);
            Assert.Contains("<Name>Mine</Name>", loaded.GetObject("Library", new[] { "Mine" }));
        }

        [Fact]
        public void NamingRules()
        {
            // The metadata-server prefix and trailing space are dropped, and a leading slash and
            // the (Folder) type are added; an already typed path only gains the slash.
            Assert.Equal("/Shared Data/Reports(Folder)", OMBase.NormalizeFolderSBIP("SBIP://METASERVER/Shared Data/Reports "));
            Assert.Equal("/Shared Data/Reports(Folder)", OMBase.NormalizeFolderSBIP("Shared Data/Reports(Folder)"));
            // A .egp file becomes Project.EG, a typed path is kept, and an extension with no known
            // type throws ArgumentException.
            Assert.Equal("/Shared Data/Sales.egp(Project.EG)", OMBase.NormalizeFileSBIP("Shared Data/Sales.egp"));
            Assert.Equal("/Shared Data/Board(Dashboard)", OMBase.NormalizeFileSBIP("/Shared Data/Board(Dashboard)"));
            Assert.Throws<ArgumentException>(() => OMBase.NormalizeFileSBIP("/Shared Data/notes.txt"));

            // Each folder in the SBIP becomes an OMFolders segment, the typed last part goes under
            // its collection (StoredProcesses here) with the type before the colon, and a path
            // with no type names an OMFolder.
            Assert.Equal("StoredProcess:/OMFolders/Shared Data/OMFolders/Reports/StoredProcesses/Sales SP",
                Broker.FullNameFromSBIP("/Shared Data/Reports/Sales SP(StoredProcess)"));
            Assert.Equal("OMFolder:/OMFolders/Shared Data/OMFolders/Reports", Broker.FullNameFromSBIP("/Shared Data/Reports"));
            Assert.Throws<ArgumentException>(() => Broker.FullNameFromSBIP("/Shared Data/x(Unknown)"));

            // Placeholders match regardless of case: <serveruser> and <LIBRARYUSER> become sasdemo
            // and <librarypassword> becomes pw, while the second value, spw, has no placeholder in
            // this text.
            Assert.Equal("libname x '/u/sasdemo' user=sasdemo pw=pw",
                GARRETRA.EC.Directory.Model.Util.WildcardSubstitute(new StringBuilder("libname x '/u/<serveruser>' user=<LIBRARYUSER> pw=<librarypassword>"), "sasdemo", "spw", "sasdemo", "pw").ToString());
        }

        [Fact]
        public void DatasetFileAndColumnRules()
        {
            string derived;
            // Invalid names come back with a derived name: '2nd class' gives _nd_class, the
            // reserved _last_ gives _RESV_, and 40 letters are cut to 32.
            Assert.True(Dataset.IsValidName("CLASS_2", out derived));
            Assert.False(Dataset.IsValidName("2nd class", out derived));
            Assert.Equal("_nd_class", derived);
            Assert.False(Dataset.IsValidName("_last_", out derived));
            Assert.Equal("_RESV_", derived);
            Assert.False(Dataset.IsValidName(new string('A', 40), out derived));
            Assert.Equal(32, derived.Length);

            Server server = App();
            server.FolderRoot = m_Folder;
            // Reading Folder connects the server, after which FileSystem reports Unix.
            Assert.NotNull(server.Folder); // connects: the server's file system is known from then on
            Assert.Equal(Server.eFileSystem.Unix, server.FileSystem);
            Assert.True(ModelFile.IsValidName("readme.TXT", server));
            // On the Unix file system a colon makes a file name invalid, while a mixed-case
            // extension passes.
            Assert.False(ModelFile.IsValidName("a:b", server));

            // Builds a column from a type and format and reads its DataType: a numeric column with
            // a date format is Date, other numeric formats stay Numeric, and char gives Character.
            Func<string, string, GARRETRA.EC.ColumnType> type = (t, f) => new Column("X", m_Repository.Broker.Root, t, "8", f, "", "", 0, 0).DataType;
            Assert.Equal(GARRETRA.EC.ColumnType.Date, type("num", "DATE9."));
            Assert.Equal(GARRETRA.EC.ColumnType.Numeric, type("num", "BEST12."));
            Assert.Equal(GARRETRA.EC.ColumnType.Character, type("char", "$20."));
        }

        [Fact]
        public void ActionAuthorizationMapRefusesOnlyTheActionsMarkedUnauthorized()
        {
            Broker broker = m_Repository.Connect();
            try
            {
                // Constructing an Action from its XML records it in the static authorization map
                // that the checks below read.
                new GARRETRA.EC.Directory.Model.Action("<Action><Name>Export</Name><ProgID>ExportData</ProgID><Type>Feature</Type><Authorized>False</Authorized></Action>", broker.Root);
                new GARRETRA.EC.Directory.Model.Action("<Action><Name>Grid</Name><ProgID>EditDataSets</ProgID><Type>Feature</Type><Authorized>True</Authorized></Action>", broker.Root);

                Assert.True(GARRETRA.EC.Directory.Model.Action.AuthorizationEnabled);
                // Lookup by ProgID ignores case and also accepts an eProgID value, and a ProgID
                // not in the map is allowed.
                Assert.False(GARRETRA.EC.Directory.Model.Action.IsAuthorized("exportdata"));
                Assert.True(GARRETRA.EC.Directory.Model.Action.IsAuthorized(GARRETRA.EC.Directory.Model.Action.eProgID.EditDataSets));
                Assert.True(GARRETRA.EC.Directory.Model.Action.IsAuthorized("NotListed"));

                // Clear empties the map, so the refused ProgID is allowed again; the finally
                // repeats it because the map outlives the test.
                GARRETRA.EC.Directory.Model.Action.Clear();
                Assert.True(GARRETRA.EC.Directory.Model.Action.IsAuthorized("ExportData"));
            }
            finally
            {
                GARRETRA.EC.Directory.Model.Action.Clear();
            }
        }

        private static string XmlId(string xml)
        {
            // Reads the ID element from the XML of a stored object.
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement["ID"].InnerText;
        }

        /// <summary>Records the paths an MVS file service hands to IOM.</summary>
        private sealed class RecordingFileService : GARRETRA.IFileService
        {
            /// <summary>
            /// One entry per delete or rename, in the order of the calls.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public void DeleteFile(string path) { Calls.Add("delete " + path); }
            public void RenameFile(string oldPath, string newPath) { Calls.Add("rename " + oldPath + " " + newPath); }
            /// <summary>
            /// Members that the MVS naming test never reaches throw NotSupportedException.
            /// </summary>
            public GARRETRA.IFileref AssignFileref(string name, string engine, string path, string options, out string assignedName) { throw new NotSupportedException(); }
            public void DeassignFileref(string name) { throw new NotSupportedException(); }
            public GARRETRA.IFileref FindFileref(string name, out string path) { throw new NotSupportedException(); }
            public string MakeDirectory(string parentPath, string name) { throw new NotSupportedException(); }
            public void ListFiles(string directoryName, GARRETRA.FileServiceListFilesMode mode, ref Array attributeFilter, out string directoryPath,
                out Array names, out Array typeNames, out Array typeCategories, out Array sizes, out Array modTimes, out Array engines) { throw new NotSupportedException(); }
        }
    }
}
