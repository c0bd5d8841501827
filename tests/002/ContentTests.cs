/*
 * Exercises where a project's content ends up for each content store that the
 * Directory.ContentService setting can select. The constructor writes the test objects into the
 * metadata repository, pointed at the loopback server m_Wip, and makes a scratch folder; Dispose
 * removes both and resets every content setting a test may have set. The file and DAV tests share
 * StoreRenameAndDelete, which drives a project through create, rename, folder move and delete, and
 * inspects the store only through the two delegates each test passes in. The WIP, policy and GUID
 * tests first register handlers on m_Wip, then call it through the directory model's own proxies.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Directory.WebServices;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.WebDAV;
using Microsoft.Web.Services3.Design;
using Stubs.Wip;
using Tests.Utilities;
using Xunit;

namespace Tests.ECDirectory
{
    /// <summary>
    /// Content of metadata objects in the store the setting Directory.ContentService chooses (a local folder, Apache
    /// WebDAV, the WIP DAV SOAP service on the loopback server), the WRS rendering service's version and object GUIDs
    /// through GUIDProxy, and the WSE3 policy on an outgoing SOAP call.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting and the content settings are process-wide
    public class ContentTests : IDisposable
    {
        /// <summary>
        /// The test folders Q1 and Reports, with one report in Reports. String.Format in the
        /// constructor fills in the loopback server's port wherever this text, including the
        /// appended Repository.WebServices text, has a {0} placeholder.
        /// </summary>
        private const string c_Objects = @"<Tree Id='A5TST000.F0000002' Name='Q1' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree></Tree>
<Tree Id='A5TST000.F0000003' Name='Reports' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree><Members>
 <Transformation Id='A5TST000.R0000001' Name='Sales Report' PublicType='Report' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'/></Members></Tree>
" + Repository.WebServices;
        /// <summary>
        /// c_Stored is where the project Plan's content sits while its folder is Q1; c_Moved is
        /// where the same content must be once Q1 is renamed Q2.
        /// </summary>
        private const string c_Stored = "/Team/Q1/Plan(Project.EG)", c_Moved = "/Team/Q2/Plan(Project.EG)";

        private readonly Repository m_Repository = new Repository();
        /// <summary>
        /// xUnit builds a new instance for each Fact, so each test gets its own scratch folder, and
        /// Dispose deletes it recursively.
        /// </summary>
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Shared by the WIP, policy and rendering tests, which register their services on it;
        /// Dispose stops it.
        /// </summary>
        private readonly WipServer m_Wip = new WipServer(null);

        public ContentTests()
        {
            // Every SBIP path used below starts at /Team.
            m_Repository.Write(String.Format(c_Objects, new Uri(m_Wip.BaseUrl).Port), "Team");
            System.IO.Directory.CreateDirectory(m_Folder);
        }

        public void Dispose()
        {
            m_Repository.Dispose();
            m_Wip.Dispose();
            // The settings are process-wide, so they are put back here for the next test in the
            // collection even when an assertion fails.
            SystemSettings.Reset("Directory.ContentService");
            SystemSettings.Reset("Directory.FileURI");
            SystemSettings.Reset("Directory.DAVURI");
            System.IO.Directory.Delete(m_Folder, true);
        }

        /// <summary>
        /// Writes text to a file in the scratch folder, overwriting any earlier file of that name,
        /// and returns its full path for use as a ContentPath.
        /// </summary>
        private string Local(string name, string text)
        {
            string path = Path.Combine(m_Folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Each call downloads into a fresh subfolder, so a file left by an earlier fetch cannot
        /// satisfy the read. Reading the file named project.Name also checks that the content comes
        /// back under the project's current name.
        /// </summary>
        private string Fetch(EGProject project)
        {
            string folder = Path.Combine(m_Folder, Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            project.GetContent(folder);
            return System.IO.File.ReadAllText(Path.Combine(folder, project.Name));
        }

        /// <summary>
        /// A project's content stored with the project, read back, the project and its folder renamed (the content follows)
        /// and the project and folder deleted (the content goes); stored(sbip) looks into the store itself.
        /// </summary>
        private void StoreRenameAndDelete(Func<string, string> stored, Func<string, bool> folderStored)
        {
            // stored returns the content at an SBIP path, or null when nothing is stored there;
            // folderStored says whether the store still holds a folder.
            Broker broker = m_Repository.Connect();
            var q1 = (OMFolder)broker.GetObject("/Team/Q1(Folder)");
            var project = (EGProject)broker.NewObject(typeof(EGProject));
            project.Name = "Draft";
            project.Location = q1;
            project.ContentPath = Local("plan.egp", "first draft");
            // The first Update stores the content under the name Draft. The second Update renames
            // the project to Plan, so the asserts that follow check that the content moved to
            // c_Stored.
            project.Update();
            project.Name = "Plan"; // renamed in the session that stored it
            project.Update();
            Assert.Equal("first draft", stored(c_Stored));
            Assert.Equal("first draft", Fetch(project));

            // Renaming the folder must carry the stored content from c_Stored to c_Moved, leaving
            // nothing at the old path.
            q1.Name = "Q2";
            q1.Update();
            Assert.Null(stored(c_Stored));
            Assert.Equal("first draft", stored(c_Moved));
            // Refresh drops the cached objects, so the project is reread from the directory
            // instead of reusing the object created above; Single fails if the folder lists it
            // more than once.
            broker.Refresh();
            var q2 = (OMFolder)broker.GetObject("/Team/Q2(Folder)");
            var moved = (EGProject)q2.EGProjects.Single(); // listed once
            Assert.Equal("Plan", moved.Name);
            moved.Name = "Final"; // a project read from the directory
            moved.Update();
            Assert.Equal("first draft", Fetch(moved));
            moved.Name = "Last";
            // Changes the name and the content in one Update; Fetch must then return the new text
            // under the new name.
            moved.ContentPath = Local("last.egp", "last draft"); // renamed with new content
            moved.Update();
            Assert.Equal("last draft", Fetch(moved));

            broker.DeleteObject(moved);
            Assert.Null(stored("/Team/Q2/Last(Project.EG)"));
            broker.DeleteObject(q2);
            Assert.False(folderStored("/Team/Q2"));
            broker.Refresh();
            // After both deletes, Reports is the only folder left under Team, so the deleted Q2 is
            // gone from the directory as well as from the store.
            Assert.Equal(new[] { "Reports" }, ((OMFolder)broker.GetObject("/Team(Folder)")).OMFolders.Select(f => f.Name));
        }

        [Fact]
        public void FileContentServiceKeepsContentInTheFolderTheSettingNames()
        {
            string root = Path.Combine(m_Folder, "store");
            SystemSettings.Set("Directory.ContentService", "File");
            SystemSettings.Set("Directory.FileURI", root);
            // Maps an SBIP path onto a file under root, e.g. /Team/Q1/Plan(Project.EG) becomes
            // root followed by Team, Q1 and Plan(Project.EG) joined with the platform's separator.
            Func<string, string> onDisk = sbip => root + sbip.Replace('/', Path.DirectorySeparatorChar);
            // A missing file maps to null, which lets StoreRenameAndDelete assert absence with
            // Assert.Null.
            StoreRenameAndDelete(sbip => System.IO.File.Exists(onDisk(sbip)) ? System.IO.File.ReadAllText(onDisk(sbip)) : null,
                sbip => System.IO.Directory.Exists(onDisk(sbip)));
        }

        [Fact]
        public void DavContentServiceKeepsContentOnTheWebDavServer()
        {
            using (var dav = new DavServer())
            {
                var context = new DavContext(new NetworkCredential("", ""));
                string root = dav.Root + "store";
                // Creates the root collection before the setting points the content service at it.
                DavCollection.CreateCollectionInfo(root, context);
                SystemSettings.Set("Directory.ContentService", "DAV");
                SystemSettings.Set("Directory.DAVURI", root);
                StoreRenameAndDelete(sbip =>
                {
                    // Checks for the file first, because WebClient.DownloadString throws on an
                    // error status rather than returning null.
                    if (!DavFile.Exists(root + sbip, context))
                        return null;
                    using (var client = new WebClient())
                        return client.DownloadString(root + sbip);
                }, sbip => DavCollection.Exists(root + sbip, context));
            }
        }

        [Fact]
        public void WipContentServiceKeepsContentInTheWipDavService()
        {
            // The WIP content service reaches its DAV service through m_Wip once it is registered.
            SoapServices.Register(m_Wip);
            SystemSettings.Set("Directory.ContentService", "WIP");
            Broker broker = m_Repository.Connect();
            var q1 = (OMFolder)broker.GetObject("/Team/Q1(Folder)");
            var project = (EGProject)broker.NewObject(typeof(EGProject));
            project.Name = "Plan";
            project.Location = q1;
            project.ContentPath = Local("plan.egp", "first draft");
            // Update refuses to save the project to this store, so the rest of the test writes and
            // reads the store directly through WIPContentService.
            Assert.Throws<InvalidOperationException>(() => project.Update()); // projects are not saved to WIP

            // The store itself: create, then update, then read back, each call signed with the STS token.
            var wip = new WIPContentService(broker);
            // The first call creates the item at c_Stored; the second replaces its content, so
            // only "second draft" should read back.
            wip.CreateOrUpdateItem(c_Stored, project.ContentPath);
            wip.CreateOrUpdateItem(c_Stored, Local("plan2.egp", "second draft"));
            // Downloads into a fresh local file. A SoapException from the service counts as no
            // item at that path.
            Func<string, string> stored = sbip =>
            {
                string local = Path.Combine(m_Folder, Guid.NewGuid().ToString("N"));
                try { wip.DownloadItemToPath(sbip, local); }
                catch (SoapException) { return null; }
                return System.IO.File.ReadAllText(local);
            };
            Assert.Equal("second draft", stored(c_Stored));

            q1.Name = "Q2";
            q1.Update();
            Assert.Null(stored(c_Stored));
            Assert.Equal("second draft", stored(c_Moved));
            broker.Refresh();
            // Deleting the folder must also remove the content stored under it at c_Moved.
            broker.DeleteObject((OMFolder)broker.GetObject("/Team/Q2(Folder)"));
            Assert.Null(stored(c_Moved));
            broker.Refresh();
            Assert.Equal(new[] { "Reports" }, ((OMFolder)broker.GetObject("/Team(Folder)")).OMFolders.Select(f => f.Name));
        }

        [Fact]
        public void PolicyPutsTheHashedStsUsernameTokenOnTheOutgoingCall()
        {
            SoapServices.Register(m_Wip);
            XElement received = null;
            // Keeps the raw request envelope for inspection and answers with an itemExists
            // response of true, so the call returns without a real DAV service.
            m_Wip.AddHandler("/record", ctx =>
            {
                received = XElement.Load(ctx.Request.InputStream);
                byte[] reply = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body>"
                    + "<itemExistsDAVServiceInterfaceResponse xmlns='http://www.garretra.com/xml/schema/garretra-svcs/davservice-9.2'><itemExists>true</itemExists>"
                    + "</itemExistsDAVServiceInterfaceResponse></soap:Body></soap:Envelope>");
                ctx.Response.OutputStream.Write(reply, 0, reply.Length);
            });
            Broker broker = m_Repository.Connect();
            var proxy = new DAVServiceProxy { Url = m_Wip.BaseUrl + "record" };
            // The custom assertion is added first, then the broker's security assertion, which is
            // expected to put the STS user's UsernameToken on the call.
            var policy = new Policy();
            policy.Assertions.Add(new CustomPolicyAssertion());
            policy.Assertions.Add(broker.AuthenticationManager.GetSecurityAssertion());
            proxy.SetPolicy(policy);

            Assert.True(proxy.itemExists(c_Stored));

            XNamespace wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            XNamespace wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
            // Single fails unless the envelope carries exactly one Security header.
            XElement security = received.Descendants(wsse + "Security").Single();
            XElement token = security.Element(wsse + "UsernameToken");
            AuthToken sts = broker.AuthenticationManager.GetSTSToken();
            Assert.Equal(sts.User, (string)token.Element(wsse + "Username"));
            XElement password = token.Element(wsse + "Password");
            Assert.EndsWith("#PasswordDigest", (string)password.Attribute("Type"));
            // A PasswordDigest is Base64(SHA-1(nonce bytes + UTF-8 of Created + password)), as the
            // WS-Security UsernameToken profile defines it. The digest is recomputed here from the
            // token's own Nonce and Created with the STS password.
            byte[] digestInput = Convert.FromBase64String((string)token.Element(wsse + "Nonce"))
                .Concat(Encoding.UTF8.GetBytes((string)token.Element(wsu + "Created") + sts.Password)).ToArray();
            using (var sha1 = SHA1.Create())
                Assert.Equal(Convert.ToBase64String(sha1.ComputeHash(digestInput)), (string)password);
            // The STS password must appear only in digested form, never as text anywhere in the
            // request.
            Assert.DoesNotContain(sts.Password, received.ToString());
            // The body has to carry the path that was asked about.
            Assert.Equal(c_Stored, received.Descendants().Single(e => e.Name.LocalName == "objectPath").Value);
        }

        [Fact]
        public void GuidProxyAsksTheRenderingServiceForVersionAndObjectGuids()
        {
            // Registers a rendering service on m_Wip that reports version 4.4.
            WrsService.Register(m_Wip, "/SASWebReportStudio", 4.4f, "127.0.0.1", 8561);
            Broker broker = m_Repository.Connect();

            // 4.4f widens to a double slightly above 4.4, so the comparison rounds both values to
            // 3 decimal places.
            Assert.Equal(4.4, GUIDProxy.GetVersion(broker), 3);

            // The GUID must parse, must be the same on a second request, must be written to the
            // repository file, and must be seen by a new broker connection.
            string guid = GUIDProxy.GetGUID(broker, "/Team/Reports/Sales Report(Report)");
            Guid parsed;
            Assert.True(Guid.TryParse(guid, out parsed));
            Assert.Equal(guid, GUIDProxy.GetGUID(broker, "/Team/Reports/Sales Report(Report)"));
            Assert.Contains(guid, System.IO.File.ReadAllText(m_Repository.Path));
            Assert.Equal(guid, ((OMBase)m_Repository.Connect().GetObject("/Team/Reports/Sales Report(Report)")).GUID);

            // Asking about an object that does not exist throws SDSException, and the inner
            // exception's message names the missing object.
            var missing = Assert.Throws<SDSException>(() => GUIDProxy.GetGUID(broker, "/Team/Reports/Missing(Report)"));
            Assert.Contains("Missing", missing.InnerException.Message);
        }
    }
}
