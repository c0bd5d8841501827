// Stand-in for the WIP SOAP services the metadata client uses, joined to the loopback WipServer through
// AddHandler: GET /soap lists the SOAP services hosted here (the service registry),
// POST /soap/SecurityTokenService is the WS-Trust token service and POST /soap/DAVService the WIP DAV SOAP
// service (DavSoapService.cs). The token service issues a security context token for a UsernameToken whose
// password is a one-time password the metadata server stand-in issued, and keeps it with its proof token;
// the DAV service accepts a call whose UsernameToken names an issued token and proves its proof token by
// digest: Base64(SHA-1(nonce + created + proof token)).
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Text;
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
            var issued = new Dictionary<string, KeyValuePair<string, DateTime>>();
            var dav = new DavSoapService();
            server.AddHandler(Path, ctx => Serve(server, issued, dav, ctx));
        }

        private static void Serve(WipServer server, Dictionary<string, KeyValuePair<string, DateTime>> issued, DavSoapService dav, HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            XElement reply;
            if (ctx.Request.HttpMethod == "GET" && path == Path)
                reply = new XElement("services", new[] { "SecurityTokenService", "DAVService" }.Select(name => new XElement("service",
                    new XElement("name", name), new XElement("type", "SOAP"), new XElement("url", server.BaseUrl + "soap/" + name))));
            else if (ctx.Request.HttpMethod == "POST" && path == Path + "/SecurityTokenService")
                reply = Issue(XElement.Load(ctx.Request.InputStream), issued, ctx);
            else if (ctx.Request.HttpMethod == "POST" && path == Path + "/DAVService")
            {
                XElement envelope = XElement.Load(ctx.Request.InputStream);
                if (!Authenticated(envelope, issued))
                    reply = Fault(ctx, "The security token could not be authenticated");
                else
                {
                    try
                    {
                        XElement result = dav.Call(envelope.Element(s_Soap + "Body").Elements().First());
                        if (result == null)
                        {
                            ctx.Response.StatusCode = 202;
                            return;
                        }
                        reply = new XElement(s_Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s_Soap), new XElement(s_Soap + "Body", result));
                    }
                    catch (Exception ex)
                    {
                        reply = Fault(ctx, ex.Message);
                    }
                }
            }
            else
            {
                ctx.Response.StatusCode = 404;
                return;
            }
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting));
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>True if the envelope's UsernameToken names an unexpired issued token and proves its password by digest.</summary>
        private static bool Authenticated(XElement envelope, Dictionary<string, KeyValuePair<string, DateTime>> issued)
        {
            XElement token = envelope.Descendants(s_Wsse + "UsernameToken").FirstOrDefault();
            KeyValuePair<string, DateTime> proof;
            lock (issued)
                if (token == null || !issued.TryGetValue((string)token.Element(s_Wsse + "Username") ?? "", out proof) || proof.Value < DateTime.UtcNow)
                    return false;
            XElement password = token.Element(s_Wsse + "Password");
            if (password == null || !((string)password.Attribute("Type") ?? "").EndsWith("#PasswordDigest", StringComparison.Ordinal))
                return false;
            byte[] nonce = Convert.FromBase64String((string)token.Element(s_Wsse + "Nonce") ?? "");
            byte[] created = Encoding.UTF8.GetBytes(((string)token.Element(s_Wsu + "Created") ?? "") + proof.Key);
            using (var sha1 = SHA1.Create())
                return Convert.ToBase64String(sha1.ComputeHash(nonce.Concat(created).ToArray())) == (string)password;
        }

        private static XElement Fault(HttpListenerContext ctx, string message)
        {
            ctx.Response.StatusCode = 500;
            return new XElement(s_Soap + "Envelope", new XElement(s_Soap + "Body", new XElement(s_Soap + "Fault",
                new XElement("faultcode", "soap:Client"), new XElement("faultstring", message))));
        }

        private static XElement Issue(XElement envelope, Dictionary<string, KeyValuePair<string, DateTime>> issued, HttpListenerContext ctx)
        {
            XElement token = envelope.Descendants(s_Wsse + "UsernameToken").FirstOrDefault();
            string requestType = (string)envelope.Descendants(s_Trust + "RequestType").FirstOrDefault();
            string fault = null;
            if (requestType != s_Trust.NamespaceName + "/Issue")
                fault = "Unsupported request type";
            else if (token == null || !SASOMI.MetadataServer.RedeemOneTimePassword((string)token.Element(s_Wsse + "Username"), (string)token.Element(s_Wsse + "Password")))
                fault = "The security token could not be authenticated";
            if (fault != null)
                return Fault(ctx, fault);
            DateTime now = DateTime.UtcNow;
            string id = "urn:uuid:" + Guid.NewGuid(), proof = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            lock (issued)
                issued[id] = new KeyValuePair<string, DateTime>(proof, now.Add(s_Lifetime));
            return new XElement(s_Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", s_Soap), new XElement(s_Soap + "Body",
                new XElement(s_Trust + "RequestSecurityTokenResponse",
                    new XElement(s_Trust + "RequestedSecurityToken", new XElement(s_Sc + "SecurityContextToken", id)),
                    new XElement(s_Trust + "RequestedProofToken", proof),
                    new XElement(s_Trust + "Lifetime", new XElement(s_Wsu + "Created", now.ToString("o", CultureInfo.InvariantCulture)),
                        new XElement(s_Wsu + "Expires", now.Add(s_Lifetime).ToString("o", CultureInfo.InvariantCulture))))));
        }
    }
}
