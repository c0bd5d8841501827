// Stand-in for the WIP SOAP services the metadata client uses, joined to the loopback WipServer through
// AddHandler: GET /soap lists the SOAP services hosted here (the service registry), and
// POST /soap/SecurityTokenService is the WS-Trust token service. It issues a security context token
// for a UsernameToken whose password is a one-time password the metadata server stand-in issued.
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Stubs.Wip
{
    public static class SoapServices
    {
        public const string Path = "/soap";
        private static readonly XNamespace s_Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace s_Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly XNamespace s_Wsu = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private static readonly XNamespace s_Trust = "http://schemas.xmlsoap.org/ws/2005/02/trust";
        private static readonly XNamespace s_Sc = "http://schemas.xmlsoap.org/ws/2005/02/sc";

        /// <summary>Token lifetime.</summary>
        private static readonly TimeSpan s_Lifetime = TimeSpan.FromHours(1);

        public static void Register(WipServer server)
        {
            server.AddHandler(Path, ctx => Serve(server, ctx));
        }

        private static void Serve(WipServer server, HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            XElement reply;
            if (ctx.Request.HttpMethod == "GET" && path == Path)
                reply = new XElement("services", new XElement("service", new XElement("name", "SecurityTokenService"),
                    new XElement("type", "SOAP"), new XElement("url", server.BaseUrl + "soap/SecurityTokenService")));
            else if (ctx.Request.HttpMethod == "POST" && path == Path + "/SecurityTokenService")
                reply = Issue(XElement.Load(ctx.Request.InputStream), ctx);
            else
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static XElement Issue(XElement envelope, HttpListenerContext ctx)
        {
            XElement token = envelope.Descendants(s_Wsse + "UsernameToken").FirstOrDefault();
            string requestType = (string)envelope.Descendants(s_Trust + "RequestType").FirstOrDefault();
            string fault = null;
            if (requestType != s_Trust.NamespaceName + "/Issue")
                fault = "Unsupported request type";
            else if (token == null || !SASOMI.MetadataServer.RedeemOneTimePassword((string)token.Element(s_Wsse + "Username"), (string)token.Element(s_Wsse + "Password")))
                fault = "The security token could not be authenticated";
            if (fault != null)
            {
                ctx.Response.StatusCode = 500;
                return new XElement(s_Soap + "Envelope", new XElement(s_Soap + "Body", new XElement(s_Soap + "Fault",
                    new XElement("faultcode", "soap:Client"), new XElement("faultstring", fault))));
            }
            DateTime now = DateTime.UtcNow;
            return new XElement(s_Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s_Soap), new XElement(s_Soap + "Body",
                new XElement(s_Trust + "RequestSecurityTokenResponse",
                    new XElement(s_Trust + "RequestedSecurityToken", new XElement(s_Sc + "SecurityContextToken", "urn:uuid:" + Guid.NewGuid())),
                    new XElement(s_Trust + "RequestedProofToken", Convert.ToBase64String(Guid.NewGuid().ToByteArray())),
                    new XElement(s_Trust + "Lifetime", new XElement(s_Wsu + "Created", now.ToString("o", CultureInfo.InvariantCulture)),
                        new XElement(s_Wsu + "Expires", now.Add(s_Lifetime).ToString("o", CultureInfo.InvariantCulture))))));
        }
    }
}
