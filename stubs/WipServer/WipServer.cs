// Stand-in for the WIP REST services and the OnDemand client-info service (servers that can't be had here).
// One small loopback HTTP server: catalog data (users, libraries, tables, navigation nodes, object and
// notification types, applications, OnDemand servers) comes from the configuration XML it is given;
// sessions (authentication tokens and logon tickets), comments, attachments, alerts and notifications are kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Stubs.Wip
{
    public class WipServer : IDisposable
    {
        private const string c_Cookie = "garretra_authentication_token";
        private static readonly string[] s_Services = {
            "AuthenticationService:auth", "LogonTicketService:tickets", "CommentService:comments/{object-type-id}/{object-id}",
            "ContentAlertRegistrationService:contentAlerts/{object-type-id}/{object-id}", "AlertRegistrationService:users/{user-id}/alerts",
            "NotificationService:users/{user-id}/notifications", "NotificationTypeService:notificationTypes",
            "ObjectTypeIdentifierService:objectTypes", "ConfigurationService:applications", "LibraryService:libraries/{object-id}",
            "TableService:tables/{object-id}", "NavigationService:nodes/{object-type-id}/{object-id}" };

        private readonly HttpListener m_Listener = new HttpListener();
        private readonly XElement m_Config;
        private readonly List<KeyValuePair<string, Action<HttpListenerContext>>> m_Handlers = new List<KeyValuePair<string, Action<HttpListenerContext>>>();
        private readonly Dictionary<string, string> m_Tokens = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_GrantingTickets = new Dictionary<string, string>();
        private readonly Dictionary<string, KeyValuePair<string, string>> m_ServiceTickets = new Dictionary<string, KeyValuePair<string, string>>();
        private readonly List<XElement> m_Comments = new List<XElement>(), m_Attachments = new List<XElement>();
        private readonly List<XElement> m_Alerts = new List<XElement>(), m_Notifications = new List<XElement>();
        private readonly Dictionary<string, byte[]> m_Contents = new Dictionary<string, byte[]>();
        private long m_NextId;

        /// <summary>Starts the server on 127.0.0.1 at the given port (0 picks a free one).</summary>
        public WipServer(XElement config, int port = 0)
        {
            m_Config = config ?? new XElement("wip");
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = String.Format("http://127.0.0.1:{0}/", port);
            m_Listener.Prefixes.Add(BaseUrl);
            m_Listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string BaseUrl { get; private set; }
        public Uri RegistryUri { get { return new Uri(BaseUrl + "registry"); } }

        /// <summary>Serves the requests whose path starts with pathPrefix (e.g. "/trust") with handler; the response is closed after it returns.</summary>
        public void AddHandler(string pathPrefix, Action<HttpListenerContext> handler)
        {
            lock (m_Handlers)
                m_Handlers.Add(new KeyValuePair<string, Action<HttpListenerContext>>(pathPrefix, handler));
        }

        public void Dispose()
        {
            m_Listener.Close();
        }

        private void Listen()
        {
            while (m_Listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = m_Listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                Action<HttpListenerContext> handler;
                lock (m_Handlers)
                    handler = m_Handlers.Where(h => path.StartsWith(h.Key, StringComparison.Ordinal)).Select(h => h.Value).FirstOrDefault();
                if (handler != null)
                    handler(ctx);
                else
                    lock (this)
                        Route(ctx);
            }
            catch (Exception ex)
            {
                Reply(ctx, 500, new XElement("error", ex.Message));
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        private void Route(HttpListenerContext ctx)
        {
            string raw = ctx.Request.RawUrl;
            int q = raw.IndexOf('?');
            string[] seg = (q < 0 ? raw : raw.Substring(0, q)).Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
            var query = (q < 0 ? "" : raw.Substring(q + 1)).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).Select(p => new KeyValuePair<string, string>(p[0], p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "")).ToList();
            string method = ctx.Request.HttpMethod, root = seg[0];
            XElement body = ctx.Request.HasEntityBody && root != "attachments" && root != "tickets" ? XElement.Load(ctx.Request.InputStream) : null;

            // The registry also answers at the client access component's <base>/rest/services.
            if (root == "registry" || ctx.Request.Url.AbsolutePath.EndsWith("/rest/services", StringComparison.Ordinal))
            {
                Reply(ctx, 200, new XElement("services", s_Services.Select(s => s.Split(':')).Select(s =>
                    new XElement("service", new XElement("name", s[0] + " REST"), new XElement("type", "REST"), new XElement("url", BaseUrl + s[1])))));
                return;
            }
            if (root == "odaClientInfo")
            {
                var server = m_Config.Elements("server").FirstOrDefault(s => s.Attributes().All(a => query.Any(p => p.Key == a.Name.LocalName && p.Value == a.Value)));
                Reply(ctx, server == null ? 404 : 200, server == null ? null : new XElement("server", server.Elements()));
                return;
            }
            if (root == "auth")
            {
                if (method == "POST")
                {
                    bool known = m_Config.Elements("user").Any(u => (string)u.Element("userid") == (string)body.Element("userid") && (string)u.Element("password") == (string)body.Element("password"));
                    if (!known) { Reply(ctx, 401, null); return; }
                    string token = Guid.NewGuid().ToString("N");
                    m_Tokens[token] = (string)body.Element("userid");
                    ctx.Response.SetCookie(new Cookie(c_Cookie, token, "/"));
                    Reply(ctx, 201, null);
                }
                else
                    Reply(ctx, m_Tokens.Remove(seg.Last()) ? 200 : 404, null);
                return;
            }
            if (root == "tickets")
            {
                Tickets(ctx, method, seg);
                return;
            }
            if (root == "objectTypes" || root == "notificationTypes")
            {
                Reply(ctx, 200, new XElement("types", m_Config.Elements(root).Elements("type")));
                return;
            }
            if (root == "applications")
            {
                if (seg.Length == 1)
                    Reply(ctx, 200, new XElement("applications", m_Config.Elements("application").Select(a => new XElement("application",
                        a.Element("name"), Link("self", "GET", "applications/" + Uri.EscapeDataString((string)a.Element("name")))))));
                else
                    Reply(ctx, 200, new XElement("settings", m_Config.Elements("application").Where(a => (string)a.Element("name") == seg[1]).Elements("setting")));
                return;
            }

            Cookie cookie = ctx.Request.Cookies[c_Cookie];
            string user;
            string ticket = query.Where(p => p.Key == "ticket").Select(p => p.Value).FirstOrDefault();
            if (ticket != null ? !TakeServiceTicket(ticket, BaseUrl.TrimEnd('/') + raw, out user)
                : cookie == null || !m_Tokens.TryGetValue(cookie.Value, out user))
            {
                Reply(ctx, 401, null);
                return;
            }

            switch (root)
            {
                case "comments": Comments(ctx, method, seg, query, body); break;
                case "commentItems": CommentItem(ctx, method, seg, body); break;
                case "attachments": Attachment(ctx, method, seg); break;
                case "contentAlerts": ContentAlerts(ctx, method, seg, body, user); break;
                case "alerts":
                    Reply(ctx, m_Alerts.RemoveAll(a => (string)a.Element("id") == seg[1]) > 0 ? 200 : 404, null);
                    break;
                case "users":
                    if (seg[2] == "alerts")
                        Reply(ctx, 200, new XElement("alerts", m_Alerts.Where(a => (string)a.Attribute("owner") == seg[1]).Select(a => new XElement("alert", a.Elements()))));
                    else
                    {
                        var types = query.Where(p => p.Key == "types").SelectMany(p => p.Value.Split(',')).ToList();
                        Reply(ctx, 200, new XElement("notifications", m_Notifications.Where(n => (string)n.Element("recipient") == seg[1]
                            && (types.Count == 0 || types.Contains((string)n.Element("type"))))));
                    }
                    break;
                case "libraries":
                    var library = m_Config.Elements("library").FirstOrDefault(l => (string)l.Element("id") == seg[1]);
                    if (library == null) Reply(ctx, 404, null);
                    else if (seg.Length > 2) Reply(ctx, 200, new XElement("tables", library.Elements("table").Select(t => Without(t, "column"))));
                    else Reply(ctx, 200, Without(library, "table"));
                    break;
                case "tables": Tables(ctx, seg, query); break;
                case "nodes": Nodes(ctx, seg); break;
                default: Reply(ctx, 404, null); break;
            }
        }

        // Logon tickets: POST tickets (username, password) -> 201 + Location of a ticket granting ticket; POST that
        // location (service) -> a one-time service ticket for that URL, given as ?ticket= / &ticket=; DELETE it to log off.
        private void Tickets(HttpListenerContext ctx, string method, string[] seg)
        {
            string form = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            var fields = form.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : "");
            string user;
            if (seg.Length == 1)
            {
                string name, password;
                fields.TryGetValue("username", out name);
                fields.TryGetValue("password", out password);
                if (!m_Config.Elements("user").Any(u => (string)u.Element("userid") == name && (string)u.Element("password") == password))
                {
                    Reply(ctx, 400, null);
                    return;
                }
                string tgt = "TGT-" + Guid.NewGuid().ToString("N");
                m_GrantingTickets[tgt] = name;
                ctx.Response.AddHeader("Location", BaseUrl + "tickets/" + tgt);
                Reply(ctx, 201, null);
            }
            else if (!m_GrantingTickets.TryGetValue(seg[1], out user))
                Reply(ctx, 404, null);
            else if (method == "DELETE")
            {
                m_GrantingTickets.Remove(seg[1]);
                Reply(ctx, 200, null);
            }
            else
            {
                string st = "ST-" + Guid.NewGuid().ToString("N");
                string service;
                fields.TryGetValue("service", out service);
                m_ServiceTickets[st] = new KeyValuePair<string, string>(user, service);
                byte[] bytes = Encoding.UTF8.GetBytes(st);
                ctx.Response.StatusCode = 200;
                ctx.Response.ContentType = "text/plain";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        // A service ticket is good once, for the URL it was asked for (the request URL less its ticket parameter).
        private bool TakeServiceTicket(string ticket, string url, out string user)
        {
            KeyValuePair<string, string> grant;
            user = null;
            if (!m_ServiceTickets.TryGetValue(ticket, out grant))
                return false;
            m_ServiceTickets.Remove(ticket);
            int at = url.LastIndexOf("ticket=", StringComparison.Ordinal);
            string service = url.Substring(0, at - 1);
            if (Uri.UnescapeDataString(service) != Uri.UnescapeDataString(grant.Value ?? ""))
                return false;
            user = grant.Key;
            return true;
        }

        private void Comments(HttpListenerContext ctx, string method, string[] seg, List<KeyValuePair<string, string>> query, XElement body)
        {
            if (query.Any(p => p.Key == "id"))
            {
                // Summaries: comments/{type}?id={object}... or comments?id={type}_{object}...
                var keys = query.Where(p => p.Key == "id").Select(p => seg.Length > 1 && !seg[1].StartsWith("{") ? new[] { seg[1], p.Value } : p.Value.Split(new[] { '_' }, 2));
                Reply(ctx, 200, new XElement("summaries", keys.Select(key =>
                {
                    var list = m_Comments.Where(c => (string)c.Element("objectTypeId") == key[0] && (string)c.Element("objectId") == key[1]).ToList();
                    return new XElement("summary", new XElement("objectTypeId", key[0]), new XElement("objectId", key[1]), new XElement("numberOfComments", list.Count),
                        list.Count == 0 ? null : new XElement("mostRecentCommentDate", list.Max(c => (string)c.Element("createdOn"))));
                })));
                return;
            }
            if (method == "GET")
            {
                Reply(ctx, 200, new XElement("comments", m_Comments.Where(c => (string)c.Element("objectTypeId") == seg[1] && (string)c.Element("objectId") == seg[2]).Select(RenderComment)));
                return;
            }
            var comment = body.Element("comment");
            string id = NextId();
            var stored = new XElement("comment", new XElement("id", id), new XElement("objectTypeId", seg[1]), new XElement("objectId", seg[2]),
                Fields(comment, "parentId", "priority", "author", "subject", "text"),
                new XElement("createdOn", DateTime.UtcNow.ToString("o")));
            m_Comments.Add(stored);
            foreach (var alert in m_Alerts.Where(a => (string)a.Element("objectType") == seg[1] && (string)a.Attribute("object") == seg[2] && (string)a.Element("eventName") == "GARRETRA.CommentAdded"))
            {
                var type = m_Config.Elements("notificationTypes").Elements("type").FirstOrDefault(t => (string)t.Element("name") == "GARRETRA.CommentAdded");
                m_Notifications.Add(new XElement("notification", new XElement("id", NextId()), new XElement("type", type == null ? "0" : (string)type.Element("id")),
                    alert.Element("name"), new XElement("description", (string)comment.Element("subject")), alert.Element("eventName"),
                    new XElement("recipient", (string)alert.Attribute("owner")), new XElement("sourceAlertId", (string)alert.Element("id")),
                    new XElement("createdOn", DateTime.UtcNow.ToString("o")), new XElement("readFlag", "false"),
                    new XElement("targetUrl", BaseUrl + "comments/" + seg[1] + "/" + Uri.EscapeDataString(seg[2]))));
            }
            Reply(ctx, 201, new XElement("comments", RenderComment(stored)));
        }

        private void CommentItem(HttpListenerContext ctx, string method, string[] seg, XElement body)
        {
            var comment = m_Comments.FirstOrDefault(c => (string)c.Element("id") == seg[1]);
            if (comment == null) { Reply(ctx, 404, null); return; }
            if (seg.Length > 2)
            {
                // commentItems/{id}/attachments
                if (method == "GET")
                    Reply(ctx, 200, new XElement("attachments", m_Attachments.Where(a => (string)a.Attribute("comment") == seg[1]).Select(RenderAttachment)));
                else
                {
                    var request = body.Element("attachment");
                    string name = (string)request.Element("name");
                    var stored = new XElement("attachment", new XAttribute("comment", seg[1]), new XElement("id", NextId()), Fields(request, "name", "description"),
                        new XElement("docType", Path.GetExtension(name) == ".txt" ? "text/plain" : "application/octet-stream"));
                    m_Attachments.Add(stored);
                    Reply(ctx, 201, new XElement("attachments", RenderAttachment(stored)));
                }
            }
            else if (method == "PUT")
            {
                foreach (var field in Fields(body, "author", "parentId", "priority", "subject", "text"))
                    comment.Element(field.Name).ReplaceWith(field);
                Reply(ctx, 200, RenderComment(comment));
            }
            else if (m_Comments.Any(c => (string)c.Element("parentId") == seg[1]))
                Reply(ctx, 409, null); // a thread root with replies cannot be deleted
            else
            {
                m_Comments.Remove(comment);
                m_Attachments.RemoveAll(a => (string)a.Attribute("comment") == seg[1]);
                Reply(ctx, 200, null);
            }
        }

        private void Attachment(HttpListenerContext ctx, string method, string[] seg)
        {
            var attachment = m_Attachments.FirstOrDefault(a => (string)a.Element("id") == seg[1]);
            if (attachment == null) { Reply(ctx, 404, null); return; }
            if (method == "DELETE")
            {
                m_Attachments.Remove(attachment);
                m_Contents.Remove(seg[1]);
                Reply(ctx, 200, null);
            }
            else if (method == "PUT")
            {
                var ms = new MemoryStream();
                ctx.Request.InputStream.CopyTo(ms);
                m_Contents[seg[1]] = ms.ToArray();
                Reply(ctx, 200, null);
            }
            else
            {
                byte[] content;
                if (!m_Contents.TryGetValue(seg[1], out content)) { Reply(ctx, 404, null); return; }
                ctx.Response.ContentType = (string)attachment.Element("docType");
                ctx.Response.ContentLength64 = content.Length;
                ctx.Response.OutputStream.Write(content, 0, content.Length);
            }
        }

        private void ContentAlerts(HttpListenerContext ctx, string method, string[] seg, XElement body, string user)
        {
            if (method == "POST")
                foreach (var request in body.Elements("contentAlert"))
                    m_Alerts.Add(new XElement("contentAlert", new XAttribute("owner", user), new XAttribute("object", seg[2]), new XElement("id", NextId()),
                        Fields(request, "name", "eventName", "deliveryType"), new XElement("objectType", seg[1])));
            var alerts = m_Alerts.Where(a => (string)a.Element("objectType") == seg[1] && (string)a.Attribute("object") == seg[2]);
            if (method == "POST")
                alerts = alerts.Skip(alerts.Count() - body.Elements("contentAlert").Count());
            Reply(ctx, method == "POST" ? 201 : 200, new XElement("contentAlerts", alerts.Select(a => new XElement(a.Name, a.Elements(),
                Link("delete", "DELETE", "alerts/" + (string)a.Element("id"))))));
        }

        private void Tables(HttpListenerContext ctx, string[] seg, List<KeyValuePair<string, string>> query)
        {
            var tables = m_Config.Elements("library").Elements("table");
            if (seg.Length == 1)
            {
                var ids = query.Where(p => p.Key == "id").Select(p => p.Value).ToList();
                Reply(ctx, 200, new XElement("tables", tables.Where(t => ids.Count == 0 || ids.Contains((string)t.Element("id"))).Select(t => Without(t, "column"))));
                return;
            }
            var table = tables.FirstOrDefault(t => (string)t.Element("id") == seg[1]);
            if (table == null) Reply(ctx, 404, null);
            else if (seg.Length == 2) Reply(ctx, 200, With(Without(table, "column"), new XElement("columns", table.Elements("column"))));
            else if (seg[2] == "columns") Reply(ctx, 200, new XElement("columns", table.Elements("column")));
            else Reply(ctx, 200, Without(table.Parent, "table"));
        }

        private void Nodes(HttpListenerContext ctx, string[] seg)
        {
            var nodes = m_Config.Descendants("node");
            var node = seg.Length == 1 ? m_Config.Element("node")
                : nodes.FirstOrDefault(n => (string)n.Element("objectType") == seg[1] && (string)n.Element("id") == seg[2]);
            if (node == null) Reply(ctx, 404, null);
            else if (seg.Length > 3) Reply(ctx, 200, new XElement("nodes", node.Elements("node").Select(RenderNode)));
            else Reply(ctx, 200, RenderNode(node));
        }

        private XElement RenderNode(XElement node)
        {
            return With(Without(node, "node"), node.Elements("node").Any()
                ? Link("children", "GET", "nodes/" + (string)node.Element("objectType") + "/" + Uri.EscapeDataString((string)node.Element("id")) + "/children") : null);
        }

        private XElement RenderComment(XElement comment)
        {
            string id = (string)comment.Element("id");
            return With(comment, Link("update", "PUT", "commentItems/" + id), Link("delete", "DELETE", "commentItems/" + id),
                Link("add-attachment", "POST", "commentItems/" + id + "/attachments"),
                m_Attachments.Any(a => (string)a.Attribute("comment") == id) ? Link("get-attachments", "GET", "commentItems/" + id + "/attachments") : null);
        }

        private XElement RenderAttachment(XElement attachment)
        {
            string path = "attachments/" + (string)attachment.Element("id");
            return new XElement("attachment", attachment.Elements(), Link("update-contents", "PUT", path + "/contents"),
                Link("contents", "GET", path + "/contents"), Link("delete", "DELETE", path));
        }

        // Request fields as plain text elements (CDATA sections in requests come back as escaped text)
        private static IEnumerable<XElement> Fields(XElement request, params string[] names)
        {
            return names.Where(n => request.Element(n) != null).Select(n => new XElement(n, request.Element(n).Value)).ToList();
        }

        private static XElement With(XElement element, params object[] content)
        {
            var copy = new XElement(element);
            copy.Add(content);
            return copy;
        }

        private static XElement Without(XElement element, string childName)
        {
            return new XElement(element.Name, element.Elements().Where(e => e.Name != childName));
        }

        private XElement Link(string rel, string method, string path)
        {
            return new XElement("link", new XAttribute("rel", rel), new XAttribute("method", method), new XAttribute("href", BaseUrl + path));
        }

        private string NextId()
        {
            return Interlocked.Increment(ref m_NextId).ToString();
        }

        private static void Reply(HttpListenerContext ctx, int status, XElement body)
        {
            ctx.Response.StatusCode = status;
            if (body == null)
                return;
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));
            ctx.Response.ContentType = "application/xml";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
