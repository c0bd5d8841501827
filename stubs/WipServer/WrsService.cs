// Stand-in for the Web Report Studio rendering SOAP service (WRSRenderingWebService: getVersion, getGUID), joined to
// the loopback WipServer at <path>/services/WRSRenderingWebService. Like the web application it asks for HTTP Basic
// credentials and signs on to the metadata server stand-in with them (a login or a one-time password). getVersion
// answers the release it was registered with; getGUID finds the object an SBIP names in the metadata repository
// (folders by name from a root folder, then the member by name and public type) and answers its GUID, giving the
// object one (written to the repository) the first time it is asked.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;

namespace Stubs.Wip
{
    public static class WrsService
    {
        private static readonly XNamespace s_Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace s_Xsd = "http://server.webservices.facade.citation.apps.garretra.com/xsd";
        private const int c_StatusOk = 0, c_StatusNotFound = 1, c_StatusOtherError = 2;
        // GetMetadataObjects flags: use the templates, return the objects' metadata.
        private const int c_Flags = 4 | 256;

        /// <summary>Serves the rendering service under webAppPath (e.g. "/SASWebReportStudio"), signing on to the metadata server at host:port.</summary>
        public static void Register(WipServer server, string webAppPath, float version, string metadataHost, int metadataPort)
        {
            server.AddHandler(webAppPath + "/services/WRSRenderingWebService", ctx => Serve(ctx, version, metadataHost, metadataPort));
        }

        private static void Serve(HttpListenerContext ctx, float version, string host, int port)
        {
            SASOMI.IOMI omi = SignOn(ctx.Request.Headers["Authorization"], host, port);
            if (omi == null)
            {
                ctx.Response.StatusCode = 401;
                ctx.Response.AddHeader("WWW-Authenticate", "Basic realm=\"WRS\"");
                return;
            }
            string action = (ctx.Request.Headers["SOAPAction"] ?? "").Trim('"');
            XElement body = XElement.Load(ctx.Request.InputStream).Element(s_Soap + "Body");
            XElement result;
            if (action == "urn:getVersion")
                result = new XElement(s_Xsd + "getVersionResponse", new XElement(s_Xsd + "return", version.ToString(CultureInfo.InvariantCulture)));
            else if (action == "urn:getGUID")
                result = new XElement(s_Xsd + "getGUIDResponse", new XElement(s_Xsd + "return",
                    GuidInfo(omi, (string)body.Descendants(s_Xsd + "sbip").First())));
            else
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(new XElement(s_Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s_Soap),
                new XElement(s_Soap + "Body", result)).ToString(SaveOptions.DisableFormatting));
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static SASOMI.IOMI SignOn(string authorization, string host, int port)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return null;
            string[] pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim())).Split(new[] { ':' }, 2);
            try
            {
                return (SASOMI.IOMI)SASOMI.MetadataServer.Connect(host, port, pair[0], pair.Length > 1 ? pair[1] : "");
            }
            catch (COMException)
            {
                return null;
            }
        }

        /// <summary>GUIDInfo fields for the object the SBIP ("SBIP://METASERVER/Folder/.../Name(PublicType)") names.</summary>
        private static object[] GuidInfo(SASOMI.IOMI omi, string sbip)
        {
            string guid = null, message = null;
            int status = c_StatusOk;
            try
            {
                string path = sbip.Substring(sbip.IndexOf("://", StringComparison.Ordinal) + 3);
                path = path.Substring(path.IndexOf('/'));
                int open = path.LastIndexOf('(');
                string type = path.Substring(open + 1, path.Length - open - 2);
                string[] names = path.Substring(0, open).Trim('/').Split('/');

                string repositories, trees;
                omi.GetRepositories(out repositories, 0, "");
                string reposId = (string)XElement.Parse(repositories).Element("Repository").Attribute("Id");
                omi.GetMetadataObjects(reposId, "Tree", out trees, "SAS", c_Flags, "<Templates><Tree Name=\"\"><ParentTree/><Members/></Tree></Templates>");
                var all = XElement.Parse(trees).Elements().ToList();
                XElement folder = all.FirstOrDefault(t => (string)t.Attribute("Name") == names[0] && t.Element("ParentTree") == null);
                for (int i = 1; folder != null && i < names.Length - 1; i++)
                {
                    string parentId = (string)folder.Attribute("Id");
                    folder = all.FirstOrDefault(t => (string)t.Attribute("Name") == names[i]
                        && t.Elements("ParentTree").Elements().Any(p => (string)p.Attribute("Id") == parentId));
                }
                XElement item = folder == null || folder.Element("Members") == null ? null : folder.Element("Members").Elements()
                    .FirstOrDefault(m => (string)m.Attribute("Name") == names[names.Length - 1] && (string)m.Attribute("PublicType") == type);
                if (item == null)
                {
                    status = c_StatusNotFound;
                    message = "No object found for " + sbip;
                }
                else
                {
                    // the GUID is the Identifier of the object's ExternalIdentity named GUID, where the metadata clients read it
                    string meta, output;
                    omi.GetMetadata(new XElement(item.Name, new XAttribute("Id", (string)item.Attribute("Id")), new XElement("ExternalIdentities"))
                        .ToString(SaveOptions.DisableFormatting), out meta, "SAS", 0, "");
                    guid = XElement.Parse(meta).Descendants("ExternalIdentity").Where(e => (string)e.Attribute("Name") == "GUID")
                        .Select(e => (string)e.Attribute("Identifier")).FirstOrDefault();
                    if (String.IsNullOrEmpty(guid))
                    {
                        guid = Guid.NewGuid().ToString();
                        omi.UpdateMetadata(new XElement(item.Name, new XAttribute("Id", (string)item.Attribute("Id")),
                            new XElement("ExternalIdentities", new XElement("ExternalIdentity", new XAttribute("Name", "GUID"), new XAttribute("Identifier", guid))))
                            .ToString(SaveOptions.DisableFormatting), out output, "SAS", 0, "");
                    }
                }
            }
            catch (Exception ex)
            {
                status = c_StatusOtherError;
                message = ex.Message;
            }
            return new object[] {
                new XElement(s_Xsd + "exceptionMessage", message), new XElement(s_Xsd + "guid", guid), new XElement(s_Xsd + "sbip", sbip),
                new XElement(s_Xsd + "status", status), new XElement(s_Xsd + "STATUS_NOT_FOUND", c_StatusNotFound),
                new XElement(s_Xsd + "STATUS_OK", c_StatusOk), new XElement(s_Xsd + "STATUS_OTHER_ERROR", c_StatusOtherError) };
        }
    }
}
