/*
 * Drives a CommentManager against a loopback WIP server whose address is published through the
 * metadata repository. Each test writes the repository objects with that server's port, connects a
 * broker under a fresh profile and builds the manager, whose constructor logs on. The tests then
 * add, answer, edit, count, list, attach, detach and delete comments. They also check a report
 * without an identity, a refused logon, error statuses and a server restart. A static
 * RefreshNeeded handler collects the object id of each change, so the constructor subscribes and
 * Dispose unsubscribes in every test instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using GARRETRA.EC.Directory;
using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Directory.Model;
using GARRETRA.EC.Utilities.RMP;
using Stubs.Wip;
using Xunit;
using Directory = System.IO.Directory;
using File = System.IO.File;

namespace Tests.ECDirectory
{
    /// <summary>
    /// CommentManager on a Broker, as DirectoryService.GetCommentManager creates it: the Broker on the metadata repository stand-in, which names the WIP
    /// client access and Web Report Studio locations on the loopback WIP server; comments go through the logon ticket flow.
    /// </summary>
    [Collection("Metadata repository")] // the repository setting is process-wide
    public class CommentTests : IDisposable
    {
        /// <summary>
        /// Holds a Reports folder with two reports, of which only Sales Report carries an
        /// ExternalIdentity. Then comes the client access connection, whose Port slot {0} takes the
        /// WIP server's port, the WIP component, and the repository's web services entries.
        /// </summary>
        private const string c_Objects = @"<Tree Id='A5TST000.F0000002' Name='Reports' TreeType='BIP Folder' PublicType='Folder' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'><ParentTree><Tree ObjRef='A5TST000.F0000001'/></ParentTree><Members>
 <Transformation Id='A5TST000.R0000001' Name='Sales Report' PublicType='Report' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'>
  <ExternalIdentities><ExternalIdentity Id='A5TST000.X0000001' Name='GUID' Identifier='6f1c2a4e-93d2-4c1b-8a55-0d3e1f7b9c21'/></ExternalIdentities></Transformation>
 <Transformation Id='A5TST000.R0000002' Name='Cost Report' PublicType='Report' MetadataCreated='01Jan2024:10:00:00' MetadataUpdated='02Feb2024:11:30:00' UsageVersion='1000000'/></Members></Tree>
<SoftwareComponent Id='A5TST000.J0000004' Name='Web Infra Platfrm ClntAccss'><DeployedComponents><DeployedComponent Id='A5TST000.J0000005' Name='Registered GARRETRA Application'>
 <SourceConnections><TCPIPConnection Id='A5TST000.J0000006' Name='Connection URI' CommunicationProtocol='http' HostName='127.0.0.1' Port='{0}' Service='/SASWIPClientAccess'/></SourceConnections></DeployedComponent></DeployedComponents></SoftwareComponent>
<SoftwareComponent Id='A5TST000.J0000007' Name='WIP' ClassIdentifier='webinfpltfm'><Notes><TextStore Id='A5TST000.J0000008' Name='Public Configuration Properties'
 StoredText='webinfpltfm.configobj.version=9.4'/></Notes></SoftwareComponent>
" + Repository.WebServices;
        /// <summary>
        /// WIP server setup: the user with a password slot, the object and notification types it
        /// knows, and the application setting that CommentRefresh reads back.
        /// </summary>
        private const string c_Wip = @"<wip>
  <user><userid>sasdemo</userid><password>{0}</password></user>
  <objectTypes><type><id>0</id><name>Report</name></type></objectTypes>
  <notificationTypes><type><id>3</id><name>GARRETRA.CommentAdded</name></type></notificationTypes>
  <application><name>Add-In 6.1 for Microsoft Office</name><setting><key>CommentPaneRefreshRate</key><value>30</value></setting></application>
</wip>";
        /// <summary>
        /// SBIPs of the two reports: folder path, then name, then the type in parentheses.
        /// </summary>
        private const string c_Sales = "/Shared Data/Reports/Sales Report(Report)", c_Cost = "/Shared Data/Reports/Cost Report(Report)";

        private readonly Repository m_Repository = new Repository();
        private readonly string m_Folder = Path.Combine(Path.GetTempPath(), "comments-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Object ids from RefreshNeeded, locked on every add and read.
        /// </summary>
        private readonly List<string> m_Refreshed = new List<string>();
        /// <summary>
        /// Set by Connect. A test may replace it with a restarted server, so Dispose frees
        /// whichever is current at the end.
        /// </summary>
        private WipServer m_Wip;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own temporary folder
        /// and subscription.
        /// </summary>
        public CommentTests()
        {
            Directory.CreateDirectory(m_Folder);
            CommentManager.RefreshNeeded += OnRefreshNeeded;
        }

        public void Dispose()
        {
            // RefreshNeeded is static, so without unsubscribing a later test's events would also
            // land in this instance's list.
            CommentManager.RefreshNeeded -= OnRefreshNeeded;
            m_Repository.Dispose();
            if (m_Wip != null)
                m_Wip.Dispose();
            Directory.Delete(m_Folder, true);
        }

        private void OnRefreshNeeded(object sender, CommentEventArgs e)
        {
            lock (m_Refreshed)
                m_Refreshed.Add(e.ObjectID);
        }

        /// <summary>Starts the WIP server knowing sasdemo with wipPassword, and a broker signed on as sasdemo/pw.</summary>
        private Broker Connect(string wipPassword = "pw")
        {
            // The password slot decides whether the broker's sign-on password "pw" is accepted.
            m_Wip = new WipServer(XElement.Parse(string.Format(c_Wip, wipPassword)));
            WrsService.Register(m_Wip, "/SASWebReportStudio", 4.4f, "127.0.0.1", 8561);
            // The repository objects are written after the server starts, because the client
            // access connection needs its port.
            m_Repository.Write(string.Format(c_Objects, new Uri(m_Wip.BaseUrl).Port));
            return m_Repository.Connect("comments-" + Guid.NewGuid().ToString("N")); // a profile of its own: a comment session of its own
        }

        /// <summary>The comment counts of the two reports, by SBIP.</summary>
        private static Dictionary<string, XElement> Counts(CommentManager comments)
        {
            // GetCommentCount answers with one Object element per SBIP, keyed here by its sbip
            // attribute; a duplicate sbip would make ToDictionary throw.
            return XDocument.Parse(comments.GetCommentCount(new[] { c_Cost, c_Sales })).Root.Elements("Object").ToDictionary(o => (string)o.Attribute("sbip"));
        }

        [Fact]
        public void CommentThreadIsAddedAnsweredEditedCountedListedWithAnAttachmentAndDeleted()
        {
            // Each result is checked right after its call, with the manager in Blocking mode.
            var comments = new CommentManager(Connect()) { Mode = AsyncObject.eMode.Blocking };
            Assert.True(CommentManager.IsAvailable);
            // The refresh rate is the application setting from the WIP setup, 30, returned as a
            // string.
            Assert.Equal("30", CommentManager.CommentRefresh);

            string root = comments.AddComment(c_Sales, "Totals", "Q1 totals look low");
            // The ampersand and angle brackets must survive the round trip and are read back as
            // text further down.
            string reply = comments.ReplyToComment(root, "Late postings & <returns>");
            Assert.Equal(root, comments.UpdateComment(root, "Totals (Q1)", "Q1 totals look low before postings"));
            string ledger = Path.Combine(m_Folder, "ledger.txt");
            File.WriteAllText(ledger, "account;amount\n4000;125.50\n");
            // The attachment hangs on the reply, not on the root.
            string attachment = comments.AddAttachment(reply, ledger, "Ledger extract");

            const string guid = "6f1c2a4e-93d2-4c1b-8a55-0d3e1f7b9c21"; // the report's comment identity
            Dictionary<string, XElement> counts = Counts(comments);
            // The count carries the report's GUID as objectID. The root and its reply make 2, and
            // the other report has none.
            Assert.Equal(guid, (string)counts[c_Sales].Attribute("objectID"));
            Assert.Equal("2", (string)counts[c_Sales].Attribute("count"));
            Assert.Equal("0", (string)counts[c_Cost].Attribute("count"));

            XElement thread = XDocument.Parse(comments.GetComments(c_Sales)).Root.Elements("Comment").Single();
            Assert.Equal(root, (string)thread.Attribute("id"));
            Assert.Equal("sasdemo", (string)thread.Attribute("author"));
            Assert.Equal("Totals (Q1)", (string)thread.Attribute("subject"));
            // The body is the element's text node, beside its Replies child.
            Assert.Equal("Q1 totals look low before postings", thread.Nodes().OfType<XText>().Single().Value);
            XElement answer = thread.Element("Replies").Elements("Comment").Single();
            Assert.Equal(reply, (string)answer.Attribute("id"));
            Assert.Equal("Late postings & <returns>", answer.Nodes().OfType<XText>().Single().Value);
            XElement listed = answer.Element("Attachments").Elements("Attachment").Single();
            Assert.Equal(attachment, (string)listed.Attribute("id"));
            Assert.Equal("ledger.txt", (string)listed.Attribute("name"));
            Assert.Equal("Ledger extract", listed.Value);

            // GetAttachment writes a copy with the original extension and returns its path, and
            // the test deletes that file afterwards.
            string copy = comments.GetAttachment(attachment);
            try
            {
                Assert.Equal(".txt", Path.GetExtension(copy));
                Assert.Equal(File.ReadAllText(ledger), File.ReadAllText(copy));
            }
            finally
            {
                File.Delete(copy);
            }

            comments.DeleteAttachment(reply, attachment);
            // With its only attachment gone, the reply has no Attachments element left at all.
            Assert.Null(XDocument.Parse(comments.GetComments(c_Sales)).Root.Element("Comment").Element("Replies").Element("Comment").Element("Attachments"));
            // The reply goes first, because the service refuses to delete a root that still has
            // replies, as the error test shows.
            comments.DeleteComment(reply);
            comments.DeleteComment(root);
            Assert.Empty(XDocument.Parse(comments.GetComments(c_Sales)).Root.Elements());
            Assert.Equal("0", (string)Counts(comments)[c_Sales].Attribute("count"));
            lock (m_Refreshed)
                Assert.Equal(Enumerable.Repeat(guid, 7), m_Refreshed); // add, reply, update, attach, detach and two deletes
        }

        [Fact]
        public void CommentOnAReportWithoutGuidGivesItOneForTheSession()
        {
            var comments = new CommentManager(Connect()) { Mode = AsyncObject.eMode.Blocking };
            // Cost Report has no ExternalIdentity. Adding a comment gives it an identity for the
            // session, and the count then finds the comment.
            string id = comments.AddComment(c_Cost, "Costs", "Q1 costs");
            Assert.Equal("1", (string)Counts(comments)[c_Cost].Attribute("count"));
            Assert.Equal(id, (string)XDocument.Parse(comments.GetComments(c_Cost)).Root.Element("Comment").Attribute("id"));
        }

        [Fact]
        public void RefusedLogonLeavesNoCommentSession()
        {
            // The server expects "other" while the broker signs on with "pw", so the logon in the
            // constructor is refused with 400.
            Broker broker = Connect(wipPassword: "other");
            var refused = Assert.Throws<WebException>(() => new CommentManager(broker));
            Assert.Equal(HttpStatusCode.BadRequest, ((HttpWebResponse)refused.Response).StatusCode);
            // A failed logon leaves IsAvailable false.
            Assert.False(CommentManager.IsAvailable);
        }

        [Fact]
        public void ErrorStatusesFailTheCallAndALostSessionIsRenewed()
        {
            var comments = new CommentManager(Connect()) { Mode = AsyncObject.eMode.Blocking };
            string root = comments.AddComment(c_Sales, "Totals", "Q1 totals look low");
            comments.ReplyToComment(root, "Late postings");

            // The service keeps a thread root that has replies (409): the call fails, the thread stays.
            var refused = Assert.Throws<SDSException>(() => comments.DeleteComment(root));
            Assert.Equal(HttpStatusCode.Conflict, ((HttpWebResponse)((WebException)refused.InnerException).Response).StatusCode);
            // Root and reply are both still counted.
            Assert.Equal("2", (string)Counts(comments)[c_Sales].Attribute("count"));

            // The server restarts and forgets its logon tickets: the next call is refused (401), logs on again and goes through.
            int port = new Uri(m_Wip.BaseUrl).Port;
            m_Wip.Dispose();
            m_Wip = new WipServer(XElement.Parse(string.Format(c_Wip, "pw")), port);
            // The restarted server holds none of the old tickets or comments.
            string again = comments.AddComment(c_Sales, "Costs", "Q1 costs");
            // Only the new comment is counted, because the restart dropped the earlier two, and
            // its id is the one listed.
            Assert.Equal("1", (string)Counts(comments)[c_Sales].Attribute("count"));
            Assert.Equal(again, (string)XDocument.Parse(comments.GetComments(c_Sales)).Root.Element("Comment").Attribute("id"));
        }
    }
}
