/*
 * Runs the WIP REST proxy classes against a WipServer built from a small XML catalog. WipFixture
 * starts that server once per test class, reads the services registry from it and signs ann in;
 * the tests then reach each service by the URI the registry lists under its name plus " REST",
 * sharing the fixture's cookie container as the session. The tests cover sessions, comment threads
 * and summaries, attachments, alert registrations and their notifications, navigation, libraries
 * and tables, object types, application settings and server info.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using GARRETRA.EC.Utilities.GARRETRAOnDemand.DataObjectClasses;
using GARRETRA.EC.Utilities.WIPRestServices;
using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;
using GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses;
using Stubs.Wip;
using Xunit;
using OnDemand = GARRETRA.EC.Utilities.GARRETRAOnDemand.GARRETRAOnDemand;

namespace Tests.Utilities
{
    /// <summary>The WIP stand-in server with a small catalog, and a signed-in session on it.</summary>
    public sealed class WipFixture : IDisposable
    {
        public WipFixture()
        {
            // The catalog holds user ann, object type 18 named Report, notification type 3,
            // application EG with an escaped setting value, library L1 with table T1 and two
            // columns, a root node with one child whose name is escaped, and server info for
            // client EG; the tests rely on these ids and names.
            Server = new WipServer(XElement.Parse(@"<wip>
  <user><userid>ann</userid><password>pw</password></user>
  <objectTypes><type><id>18</id><name>Report</name></type></objectTypes>
  <notificationTypes><type><id>3</id><name>GARRETRA.CommentAdded</name></type></notificationTypes>
  <application><name>EG</name><setting><key>theme</key><value>dark &amp; bold</value></setting></application>
  <library><id>L1</id><name>Sales</name><creationDate>2020-01-02T00:00:00Z</creationDate>
    <table><id>T1</id><name>Orders</name><column><id>C1</id><name>Amount</name></column><column><id>C2</id><name>Region</name></column></table>
  </library>
  <node><id>R</id><objectType>1</objectType><name>Root</name><node><id>F/1</id><objectType>2</objectType><name>Folder &lt;1&gt;</name></node></node>
  <server clientName='EG'><metadataServerHost>meta.local</metadataServerHost><metadataServerPort>8561</metadataServerPort><serverStatus>OK</serverStatus></server>
</wip>"));
            Services = RESTServiceRegistryProxy.RetrieveServicesRegistry(Server.RegistryUri);
            // The shared Cookies container goes into the sign-in call, and the tests pass the same
            // container to every call that needs the session.
            Token = RESTAuthenticationServiceProxy.CreateWIPSession(Uri("AuthenticationService"), "ann", "pw", Cookies);
        }

        public WipServer Server { get; private set; }
        public System.Collections.Generic.Dictionary<string, ServiceMetadata> Services { get; private set; }
        public CookieContainer Cookies = new CookieContainer();
        public string Token { get; private set; }

        /// <summary>
        /// The registry is keyed by service name plus " REST"; an unknown name throws from the
        /// dictionary lookup.
        /// </summary>
        public Uri Uri(string service)
        {
            return Services[service + " REST"].Uri;
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class WipTests : IClassFixture<WipFixture>
    {
        private readonly WipFixture m_Wip;

        public WipTests(WipFixture wip)
        {
            m_Wip = wip;
        }

        [Fact]
        public void RegistryListsTheHostedServicesAndSessionsComeAndGo()
        {
            // A registry entry keeps its URL template, {object-id} placeholder included, next to
            // the resolved Uri.
            Assert.Equal(m_Wip.Server.BaseUrl + "libraries/{object-id}", m_Wip.Services["LibraryService REST"].Url);
            var cookies = new CookieContainer();
            // A separate cookie container gives this session its own state, so deleting it leaves
            // the fixture's session alone.
            string token = RESTAuthenticationServiceProxy.CreateWIPSession(m_Wip.Uri("AuthenticationService"), "ann", "pw", cookies);
            Assert.NotNull(token);
            RESTAuthenticationServiceProxy.DeleteWIPSession(m_Wip.Uri("AuthenticationService"), token, cookies);
            // Deleting a session a second time and signing in with a wrong password both fail with
            // WebException.
            Assert.Throws<WebException>(() => RESTAuthenticationServiceProxy.DeleteWIPSession(m_Wip.Uri("AuthenticationService"), token, cookies));
            Assert.Throws<WebException>(() => RESTAuthenticationServiceProxy.CreateWIPSession(m_Wip.Uri("AuthenticationService"), "ann", "wrong", cookies));
        }

        [Fact]
        public void CommentsFormThreadsWithSummaries()
        {
            Uri uri = m_Wip.Uri("CommentService");
            // Parent id 0 makes a top-level comment, and the subject and body carry < and & so the
            // round trip checks escaping.
            var root = RESTCommentServiceProxy.CreateComment(uri, 18, "R/1", 0, CommentPriority.High, "ann", "Q1 <draft>", "Looks & feels", m_Wip.Cookies);
            var reply = RESTCommentServiceProxy.CreateComment(uri, 18, "R/1", root.CommentId, CommentPriority.Low, "bob", "Re", "ok", m_Wip.Cookies);
            // The update is stored on the server: the retrieved thread shows the new subject and
            // priority under Children, keyed by the reply's id.
            RESTCommentServiceProxy.UpdateComment(reply, root.CommentId, CommentPriority.Normal, "bob", "Re: Q1", "fine", m_Wip.Cookies);

            var threads = RESTCommentServiceProxy.RetrieveComments(uri, 18, "R/1", m_Wip.Cookies);
            // Comments come back grouped by thread, so the reply is not a second top-level entry.
            var thread = Assert.Single(threads.Values);
            Assert.Equal("Q1 <draft>", thread.Subject);
            Assert.Equal("Looks & feels", thread.CommentBody);
            Assert.Equal("Re: Q1", thread.Children[reply.CommentId].Subject);
            Assert.Equal(CommentPriority.Normal, thread.Children[reply.CommentId].Priority);

            Assert.Equal(2, RESTCommentServiceProxy.RetrieveCommentSummaryInfoFor(uri, 18, "R/1", m_Wip.Cookies).NumberOfComments);
            var summaries = RESTCommentServiceProxy.RetrieveCommentSummaryInfoFor(uri, 18, new[] { "R/1", "none" }, m_Wip.Cookies);
            // The test expects one summary per requested id in request order, with 0 for an object
            // that has no comments.
            Assert.Equal(new long[] { 2, 0 }, summaries.Values.Select(s => s.NumberOfComments));
            // This overload goes to the comments URL under BaseUrl and names each object by type
            // and id.
            var byObject = RESTCommentServiceProxy.RetrieveCommentSummaryInfoFor(new Uri(m_Wip.Server.BaseUrl + "comments"), new[] { new ObjectElement(18, "R/1") }, m_Wip.Cookies);
            Assert.Equal(2, byObject.Values.Single().NumberOfComments);

            // Deleting a comment that still has a reply fails, so the reply has to go first.
            Assert.Throws<WebException>(() => RESTCommentServiceProxy.DeleteCommentOnServer(root, m_Wip.Cookies));
            RESTCommentServiceProxy.DeleteCommentOnServer(reply, m_Wip.Cookies);
            RESTCommentServiceProxy.DeleteCommentOnServer(root, m_Wip.Cookies);
            Assert.Empty(RESTCommentServiceProxy.RetrieveComments(uri, 18, "R/1", m_Wip.Cookies));
        }

        [Fact]
        public void AttachmentsGoUpAndComeBack()
        {
            var comment = RESTCommentServiceProxy.CreateComment(m_Wip.Uri("CommentService"), 18, "A", 0, CommentPriority.Normal, "ann", "s", "t", m_Wip.Cookies);
            string path = Path.GetTempFileName() + ".txt";
            File.WriteAllText(path, "attached");

            var item = RESTAttachmentServiceProxy.CreateAttachmentFor(comment, path, "notes", m_Wip.Cookies);
            // The test expects text/plain as the document type for this .txt file.
            Assert.Equal("text/plain", item.DocumentType);
            Assert.Equal("notes", RESTAttachmentServiceProxy.RetrieveAttachmentMetadataCollection(comment, m_Wip.Cookies)[item.AttachmentId].Description);
            // An empty description comes back as an empty string, not null.
            Assert.Equal("", RESTAttachmentServiceProxy.CreateAttachmentFor(comment, path, "", m_Wip.Cookies).Description);
            RESTAttachmentServiceProxy.SaveAttachmentContentTo(path + ".copy", item, m_Wip.Cookies);
            Assert.Equal("attached", File.ReadAllText(path + ".copy"));

            RESTAttachmentServiceProxy.DeleteAttachmentItemOnServer(comment, item.AttachmentId, m_Wip.Cookies);
            // Once the attachment is deleted, fetching its content throws WebException.
            Assert.Throws<WebException>(() => RESTAttachmentServiceProxy.SaveAttachmentContentTo(path + ".copy", item, m_Wip.Cookies));
        }

        [Fact]
        public void AlertRegistrationsBringNotifications()
        {
            Uri content = m_Wip.Uri("ContentAlertRegistrationService");
            // One overload registers a single alert with one delivery type; the other takes
            // request elements and returns the created registrations in a dictionary.
            var alert = RESTAlertRegistrationServiceProxy.CreateAlertRegistration(content, 18, "N1", "watch", m_Wip.Cookies, AlertDeliveryTypes.Mail);
            var more = RESTAlertRegistrationServiceProxy.CreateAlertRegistration(content, 18, "N1",
                new[] { new AlertRegistrationCreationRequestElement("digest", AlertDeliveryTypes.MailDigest) }, m_Wip.Cookies);
            Assert.Equal(AlertDeliveryTypes.Mail, alert.DeliveryType);
            Assert.Equal("digest", more.Values.Single().Name);
            Assert.Equal(2, RESTAlertRegistrationServiceProxy.RetrieveAlertRegistrations(content, 18, "N1", m_Wip.Cookies).Count);

            RESTCommentServiceProxy.CreateComment(m_Wip.Uri("CommentService"), 18, "N1", 0, CommentPriority.Normal, "bob", "news", "t", m_Wip.Cookies);
            // Bob's comment on N1 yields one notification per registration on it, filtered here to
            // type 3 (GARRETRA.CommentAdded); each carries the registration's name and the
            // comment's subject as its description.
            var notes = RESTAlertNotificationServiceProxy.RetrieveNotifications(m_Wip.Uri("NotificationService"), "ann", m_Wip.Cookies, new short[] { 3 });
            Assert.Equal(new[] { "watch", "digest" }, notes.Values.Select(n => n.Name));
            Assert.Equal("news", notes.Values.First().Description);
            Assert.Equal(3, RESTAlertNotificationServiceProxy.RetrieveNotificationTypes(m_Wip.Uri("NotificationTypeService"))["GARRETRA.CommentAdded"].ID);

            RESTAlertRegistrationServiceProxy.DeleteAlertRegistrationOnServer(alert, m_Wip.Cookies);
            // Listing by user through AlertRegistrationService shows only digest once watch is
            // deleted.
            Assert.Equal(new[] { "digest" }, RESTAlertRegistrationServiceProxy.RetrieveAlertRegistrations(m_Wip.Uri("AlertRegistrationService"), "ann", m_Wip.Cookies).Values.Select(a => a.Name));
        }

        [Fact]
        public void NavigationWalksTheNodeTree()
        {
            var session = new RESTfulWIPSession(m_Wip.Server.RegistryUri, m_Wip.Cookies);
            var root = session.NavigationWebService.RetrieveNavigationRootNode();
            // A second request for the root node on the same session returns null, so the walk
            // starts from the first result.
            Assert.Null(session.NavigationWebService.RetrieveNavigationRootNode());
            var child = root.GetChildren().Single();
            Assert.Equal("Folder <1>", child.Name);
            Assert.Equal(0, child.GetNumberOfChildren());
            // Looking up object type 2 with id F/1 finds the same node directly, with the slash in
            // the id and the escaped name intact.
            Assert.Equal("Folder <1>", session.NavigationWebService.RetrieveNavigationNode(2, "F/1").Name);
        }

        [Fact]
        public void LibrariesAndTablesCarryTheirColumns()
        {
            var session = new RESTfulWIPSession(m_Wip.Server.RegistryUri, m_Wip.Cookies);
            // RESTfulWIPSession reads the registry itself and uses the fixture's cookies, so its
            // typed services run under ann's session.
            var library = session.LibraryWebService.RetrieveLibraryInfo("L1");
            Assert.Equal("Sales", library.Name);
            var table = library.GetAssociatedTables().Single();
            Assert.Equal(new[] { "Amount", "Region" }, table.GetColumns().Select(c => c.Name));
            // Tables link back to their library and onward to their columns, which keep catalog
            // order.
            Assert.Equal("Sales", table.GetOwningLibrary().Name);

            var full = session.TableWebService.RetrieveTableInfo("T1");
            Assert.Equal("Orders", full.Name);
            // A table fetched by id reports that id as NodeId and counts its two columns.
            Assert.Equal("T1", full.NodeId);
            Assert.Equal(2, full.GetNumberOfColumns());
            Assert.Equal("Orders", session.TableWebService.RetrieveAllTableInfo().Single().Name);
        }

        [Fact]
        public void ObjectTypesApplicationsAndServerInfoComeFromTheConfiguration()
        {
            Assert.Equal(18, RESTObjectTypeServiceProxy.RetrieveObjectTypes(m_Wip.Uri("ObjectTypeIdentifierService"))["Report"].ID);
            var app = RESTConfigurationServiceProxy.RetrieveAvailableApplications(m_Wip.Uri("ConfigurationService"))["EG"];
            // The &amp; in the catalog comes back decoded as &.
            Assert.Equal("dark & bold", app.GetSettings()["theme"]);

            var uri = new Uri(m_Wip.Server.BaseUrl);
            // Host and port come from BaseUrl as strings; the test expects the server entry for
            // client EG, with its metadata host and OK status.
            ServerInfo info = OnDemand.RetrieveServerInfo("EG", "std", "8.1", "linux", "127.0.0.1", "ann", "en", uri.Host, uri.Port.ToString());
            Assert.Equal("meta.local", info.Host);
            Assert.Equal(ServerInfo.eServerStatus.OK, info.Status);
        }
    }
}
