// Stand-in for WSE 3.0 (Microsoft.Web.Services3, not on NuGet): the members the metadata code calls.
// A WebServicesClientProtocol sends document/literal SOAP 1.1 calls, bare or wrapped, one-way or not, over HTTP
// itself (System.Web.Services attributes describe the call; the Messaging transport posts the envelope);
// the output filters of its policy's assertions run on the envelope first,
// and a send-security filter writes a WS-Security header holding its tokens (UsernameToken).
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Web.Services3.Design;
using Microsoft.Web.Services3.Security.Tokens;

namespace Microsoft.Web.Services3
{
    /// <summary>
    /// Builds a document/literal SOAP 1.1 envelope for a proxy method, serializing its parameters
    /// bare or into a wrapper element, then posts it over HTTP with a SOAPAction header. Before the
    /// post, each policy assertion may supply an output filter that edits the envelope in place; a
    /// SendSecurityFilter appends a wsse:Security header holding the tokens its subclass adds.
    /// UsernameOverTransportAssertion adds the credential given to SetClientCredential, and it
    /// throws at send time if none was set. UsernameToken writes either a plain password or a SHA-1
    /// digest with nonce and creation time. The reply's first body element is deserialized, and a
    /// Fault element raises SoapException.
    /// </summary>
    public class SoapEnvelope : XmlDocument
    {
        public const string Namespace = "http://schemas.xmlsoap.org/soap/envelope/";

        public SoapEnvelope()
        {
            AppendChild(CreateElement("soap", "Envelope", Namespace));
            DocumentElement.AppendChild(CreateElement("soap", "Header", Namespace));
            DocumentElement.AppendChild(CreateElement("soap", "Body", Namespace));
        }

        public XmlElement Header { get { return DocumentElement["Header", Namespace]; } }
        public XmlElement Body { get { return DocumentElement["Body", Namespace]; } }
    }

    public enum SoapFilterResult { Continue, Terminate }

    public abstract class SoapFilter
    {
        public abstract SoapFilterResult ProcessMessage(SoapEnvelope envelope);
    }

    public abstract class WebServicesClientProtocol : HttpWebClientProtocol
    {
        private SecurityToken m_Credential;
        private Policy m_Policy;

        public void SetClientCredential<TSecurityToken>(TSecurityToken token) where TSecurityToken : SecurityToken
        {
            m_Credential = token;
        }

        public void SetPolicy(Policy policy)
        {
            m_Policy = policy;
        }

        /// <summary>Calls the [SoapDocumentMethod] method of the proxy named methodName: one bare parameter, or the
        /// parameters wrapped in the request element; a one-way call reads no result.</summary>
        protected object[] Invoke(string methodName, object[] parameters)
        {
            MethodInfo method = GetType().GetMethod(methodName);
            var soap = (SoapDocumentMethodAttribute)method.GetCustomAttributes(typeof(SoapDocumentMethodAttribute), true).FirstOrDefault();
            // Only an explicit Wrapped counts as wrapped here, so SoapParameterStyle.Default is
            // sent bare. In System.Web.Services, Default falls back to the class's
            // SoapDocumentService style, which is Wrapped unless set otherwise.
            bool wrapped = soap != null && soap.ParameterStyle == SoapParameterStyle.Wrapped;
            ParameterInfo[] declared = method.GetParameters();
            var envelope = new SoapEnvelope();
            XmlNode container = envelope.Body;
            if (wrapped)
                container = envelope.Body.AppendChild(envelope.CreateElement(soap.RequestElementName ?? methodName, soap.RequestNamespace ?? ""));
            for (int i = 0; i < declared.Length; i++)
            {
                object[] attributes = declared[i].GetCustomAttributes(typeof(XmlElementAttribute), false);
                XmlElement part = wrapped
                    ? Serialize(declared[i].ParameterType, ElementName(attributes, declared[i].Name), soap.RequestNamespace, parameters[i])
                    : Serialize(declared[i].ParameterType, attributes, parameters[i]);
                container.AppendChild(envelope.ImportNode(part, true));
            }
            var context = new FilterCreationContext { ClientCredential = m_Credential };
            foreach (PolicyAssertion assertion in m_Policy == null ? Enumerable.Empty<PolicyAssertion>() : m_Policy.Assertions)
            {
                SoapFilter filter = assertion.CreateClientOutputFilter(context);
                if (filter != null)
                    filter.ProcessMessage(envelope);
            }

            // Only Url and the SOAPAction reach the web request here. The Timeout, Credentials,
            // Proxy, UserAgent and CookieContainer settings of HttpWebClientProtocol are not
            // applied, although the .NET client applies them to each request it makes.
            SoapEnvelope response = Messaging.SoapHttpTransport.Send(Url, soap == null ? "" : soap.Action, envelope, soap != null && soap.OneWay);
            if (response == null || method.ReturnType == typeof(void))
                return new object[0];
            XmlElement result = response.Body.ChildNodes.OfType<XmlElement>().First();
            object[] returnAttributes = method.ReturnTypeCustomAttributes.GetCustomAttributes(typeof(XmlElementAttribute), false);
            if (wrapped)
            {
                string name = ElementName(returnAttributes, "return");
                result = result.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == name);
                return new[] { new XmlSerializer(method.ReturnType, new XmlRootAttribute(name) { Namespace = result.NamespaceURI }).Deserialize(new XmlNodeReader(result)) };
            }
            return new[] { Serializer(method.ReturnType, returnAttributes).Deserialize(new XmlNodeReader(result)) };
        }

        /// <summary>Starts <see cref="Invoke"/> on the thread pool.</summary>
        protected IAsyncResult BeginInvoke(string methodName, object[] parameters, AsyncCallback callback, object asyncState)
        {
            var call = new System.Threading.Tasks.TaskCompletionSource<object[]>(asyncState);
            System.Threading.Tasks.Task.Run(() =>
            {
                try { call.SetResult(Invoke(methodName, parameters)); }
                catch (Exception ex) { call.SetException(ex); }
                if (callback != null)
                    callback(call.Task);
            });
            return call.Task;
        }

        /// <summary>Waits for a call <see cref="BeginInvoke"/> started and returns its results.</summary>
        protected object[] EndInvoke(IAsyncResult asyncResult)
        {
            return ((System.Threading.Tasks.Task<object[]>)asyncResult).GetAwaiter().GetResult();
        }

        /// <summary>Runs <see cref="Invoke"/> on the thread pool and hands its outcome to callback.</summary>
        protected void InvokeAsync(string methodName, object[] parameters, System.Threading.SendOrPostCallback callback, object userState)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                object[] results = null;
                Exception error = null;
                try { results = Invoke(methodName, parameters); }
                catch (Exception ex) { error = ex; }
                object args = Activator.CreateInstance(typeof(InvokeCompletedEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null,
                    new object[] { results, error, false, userState }, null);
                // Here the callback runs on a thread-pool thread, and the cancelled flag is always
                // false. The .NET client posts the callback through the caller's synchronization
                // context and supports CancelAsync.
                callback(args);
            });
        }

        private static string ElementName(object[] elementAttributes, string name)
        {
            var element = elementAttributes.OfType<XmlElementAttribute>().FirstOrDefault();
            return element == null || String.IsNullOrEmpty(element.ElementName) ? name : element.ElementName;
        }

        private static XmlElement Serialize(Type type, object[] elementAttributes, object value)
        {
            return ToElement(Serializer(type, elementAttributes), value);
        }

        private static XmlElement Serialize(Type type, string name, string ns, object value)
        {
            return ToElement(new XmlSerializer(type, new XmlRootAttribute(name) { Namespace = ns ?? "" }), value);
        }

        private static XmlElement ToElement(XmlSerializer serializer, object value)
        {
            var text = new StringWriter();
            serializer.Serialize(text, value);
            var part = new XmlDocument();
            part.LoadXml(text.ToString());
            return part.DocumentElement;
        }

        private static XmlSerializer Serializer(Type type, object[] elementAttributes)
        {
            var element = elementAttributes.OfType<XmlElementAttribute>().FirstOrDefault();
            return element == null ? new XmlSerializer(type) : new XmlSerializer(type, new XmlRootAttribute(element.ElementName) { Namespace = element.Namespace });
        }
    }
}

namespace Microsoft.Web.Services3.Messaging
{
    /// <summary>The HTTP transport: posts an envelope and reads the reply envelope (none for a one-way call).</summary>
    internal static class SoapHttpTransport
    {
        internal static SoapEnvelope Send(string url, string action, SoapEnvelope envelope, bool oneWay)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers["SOAPAction"] = "\"" + action + "\"";
            using (Stream stream = request.GetRequestStream())
                envelope.Save(stream);
            var response = new SoapEnvelope();
            try
            {
                using (WebResponse webResponse = request.GetResponse())
                {
                    if (oneWay)
                        return null;
                    response.Load(webResponse.GetResponseStream());
                }
            }
            catch (WebException ex)
            {
                if (ex.Response == null)
                    throw;
                response.Load(ex.Response.GetResponseStream());
            }
            XmlElement result = response.Body.ChildNodes.OfType<XmlElement>().First();
            if (result.LocalName == "Fault")
                throw new SoapException(result["faultstring"] == null ? "SOAP fault" : result["faultstring"].InnerText, SoapException.ClientFaultCode);
            return response;
        }
    }
}

namespace Microsoft.Web.Services3.Design
{
    public class FilterCreationContext
    {
        /// <summary>The token the client protocol was given by SetClientCredential.</summary>
        public SecurityToken ClientCredential { get; set; }
    }

    public abstract class PolicyAssertion
    {
        public abstract SoapFilter CreateClientOutputFilter(FilterCreationContext context);
        public abstract SoapFilter CreateClientInputFilter(FilterCreationContext context);
        public abstract SoapFilter CreateServiceInputFilter(FilterCreationContext context);
        public abstract SoapFilter CreateServiceOutputFilter(FilterCreationContext context);
    }

    public abstract class SecurityPolicyAssertion : PolicyAssertion
    {
        /// <summary>The actor the security header is meant for: none (the ultimate receiver).</summary>
        public string ServiceActor
        {
            get { return String.Empty; }
        }
    }

    /// <summary>Sends the client credential (a UsernameToken) in the security header; the transport protects it.</summary>
    public class UsernameOverTransportAssertion : SecurityPolicyAssertion
    {
        public override SoapFilter CreateClientOutputFilter(FilterCreationContext context)
        {
            return new CredentialFilter(ServiceActor, context.ClientCredential);
        }

        public override SoapFilter CreateClientInputFilter(FilterCreationContext context) { return null; }
        public override SoapFilter CreateServiceInputFilter(FilterCreationContext context) { return null; }
        public override SoapFilter CreateServiceOutputFilter(FilterCreationContext context) { return null; }

        private sealed class CredentialFilter : Security.SendSecurityFilter
        {
            private readonly SecurityToken m_Token;

            public CredentialFilter(string actor, SecurityToken token) : base(actor, true)
            {
                m_Token = token;
            }

            public override void SecureMessage(SoapEnvelope envelope, Security.Security security)
            {
                if (m_Token == null)
                    throw new InvalidOperationException("No client credential set");
                security.Tokens.Add(m_Token);
            }
        }
    }

    public class Policy
    {
        private readonly Collection<PolicyAssertion> m_Assertions = new Collection<PolicyAssertion>();

        public Collection<PolicyAssertion> Assertions { get { return m_Assertions; } }
    }
}

namespace Microsoft.Web.Services3.Security
{
    public class Security
    {
        public const string Namespace = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private readonly Collection<SecurityToken> m_Tokens = new Collection<SecurityToken>();

        public Security()
        {
            MustUnderstand = true;
        }

        public bool MustUnderstand { get; set; }
        public Collection<SecurityToken> Tokens { get { return m_Tokens; } }

        public XmlElement GetXml(XmlDocument document)
        {
            XmlElement header = document.CreateElement("wsse", "Security", Namespace);
            XmlAttribute mustUnderstand = document.CreateAttribute("soap", "mustUnderstand", SoapEnvelope.Namespace);
            mustUnderstand.Value = MustUnderstand ? "1" : "0";
            header.Attributes.Append(mustUnderstand);
            foreach (SecurityToken token in m_Tokens)
                header.AppendChild(token.GetXml(document));
            return header;
        }
    }

    /// <summary>Writes the security header that SecureMessage fills into the outgoing envelope.</summary>
    public abstract class SendSecurityFilter : SoapFilter
    {
        /// <summary>
        /// Both arguments are ignored here, so the header written never names an actor.
        /// </summary>
        protected SendSecurityFilter(string serviceActor, bool clientSide)
        {
        }

        public abstract void SecureMessage(SoapEnvelope envelope, Security security);

        public override SoapFilterResult ProcessMessage(SoapEnvelope envelope)
        {
            var security = new Security();
            SecureMessage(envelope, security);
            envelope.Header.AppendChild(security.GetXml(envelope));
            return SoapFilterResult.Continue;
        }
    }
}

namespace Microsoft.Web.Services3.Security.Tokens
{
    public abstract class SecurityToken
    {
        public abstract XmlElement GetXml(XmlDocument document);
    }

    /// <summary>
    /// WSE 3.0 also offers SendNone, which this stub lacks; the numeric values of these two members
    /// therefore differ from WSE's.
    /// </summary>
    public enum PasswordOption { SendHashed, SendPlainText }

    public class UsernameToken : SecurityToken
    {
        private const string c_Utility = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd";
        private const string c_Profile = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-username-token-profile-1.0#";

        private readonly string m_Username, m_Password;
        private readonly PasswordOption m_PasswordOption;

        public UsernameToken(string username, string password, PasswordOption passwordOption)
        {
            m_Username = username;
            m_Password = password;
            m_PasswordOption = passwordOption;
        }

        /// <summary>wsse:UsernameToken; a hashed password is Base64(SHA-1(nonce + created + password)).</summary>
        public override XmlElement GetXml(XmlDocument document)
        {
            string ns = Microsoft.Web.Services3.Security.Security.Namespace;
            XmlElement token = document.CreateElement("wsse", "UsernameToken", ns);
            token.AppendChild(document.CreateElement("wsse", "Username", ns)).InnerText = m_Username;
            var password = (XmlElement)token.AppendChild(document.CreateElement("wsse", "Password", ns));
            if (m_PasswordOption == PasswordOption.SendPlainText)
            {
                password.SetAttribute("Type", c_Profile + "PasswordText");
                password.InnerText = m_Password;
                return token;
            }
            byte[] nonce = Guid.NewGuid().ToByteArray();
            string created = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            using (var sha1 = SHA1.Create())
                password.InnerText = Convert.ToBase64String(sha1.ComputeHash(nonce.Concat(Encoding.UTF8.GetBytes(created + m_Password)).ToArray()));
            password.SetAttribute("Type", c_Profile + "PasswordDigest");
            token.AppendChild(document.CreateElement("wsse", "Nonce", ns)).InnerText = Convert.ToBase64String(nonce);
            token.AppendChild(document.CreateElement("wsu", "Created", c_Utility)).InnerText = created;
            return token;
        }
    }
}
