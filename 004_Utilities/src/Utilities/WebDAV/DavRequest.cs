using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.XPath;

using log4net;

namespace GARRETRA.EC.Utilities.WebDAV
{
    /// <summary>
    /// Constructs an HttpWebRequest instance and optionally sends it to the WebDAV server.
    /// </summary>
    public sealed class DavRequest
    {
        /// <summary>
        /// Built once, on the first read of Request, and then reused. Headers that callers add
        /// through Request before Execute therefore end up on the request that is actually sent.
        /// </summary>
        private volatile HttpWebRequest _request = null;

        private static readonly ILog Log =
    LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Keeps a DavRequest from being built without an href, a method and a context.
        /// </summary>
        private DavRequest() {}

        /// <summary>
        /// Initializes a new instance of the DavRequest class that will access the resource identified by <paramref name="href"/> using the HTTP method specified by <paramref name="method"/> and the configuration settings specified by <paramref name="context"/>.
        /// </summary>
        public DavRequest(string href, string method, DavContext context)
        {
            Href = href;
            Method = method;
            Context = context;
            // Status reads 300 MultipleChoices until Execute or ExecuteIgnoreResponse has stored a
            // real status.
            Status = HttpStatusCode.MultipleChoices;
        }

        /// <summary>
        /// Gets the Href specified in the constructor.
        /// </summary>
        public string Href { get; private set; }

        /// <summary>
        /// Gets or sets the Method specified in the constructor.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// Gets or sets the DavContext specified in the constructor.
        /// </summary>
        public DavContext Context { get; set; }

        /// <summary>
        /// Gets the HttpStatusCode of the HttpWebResponse to this request after calling Execute or ExecuteIgnoreResponse.
        /// </summary>
        public HttpStatusCode Status { get; private set; }

        /// <summary>
        /// Gets the HttpWebRequest that describes this DavRequest.
        /// </summary>
        public HttpWebRequest Request
        {
            get {
                // The lock makes concurrent first callers share one instance. Href, Method and
                // Context are read only here, so changing Method or Context after the first access
                // has no effect on the request.
                lock (this) {
                    if (_request == null) {
                        // Href must be an absolute URI, or the Uri constructor throws. Context
                        // must not be null.
                        _request = (HttpWebRequest) WebRequest.Create(new Uri(Href));
                        _request.ProtocolVersion = HttpVersion.Version11;
                        _request.Method = Method;
                        _request.UserAgent = Context.UserAgent;
                        _request.Credentials = Context.Credentials;
                        _request.KeepAlive = true;
                        // The ServicePoint is shared by all requests to the same scheme, host and
                        // port. These two settings therefore also apply to other requests to that
                        // server.
                        _request.ServicePoint.Expect100Continue = Context.Expect100Continue;
                        _request.ServicePoint.UseNagleAlgorithm = Context.UseNagleAlgorithm;
                    }
                    return _request;
                }
            }
        }

        /// <summary>
        /// Sends this request to the <see cref="Href"/> using the HTTP method specified in the constructor and returns the response. The <see cref="Status"/> is set to the HttpStatusCode of the response.
        /// </summary>
        /// <returns>An XML document containing the server's response, or null if the server did not reply with an XML document.</returns>
        /// <exception cref="WebException">if the server returned an HTTP status code other than 200 OK or 201 Created.</exception>
        /// <example>Execute(new XmlRequestBodyWriter(myWriterDelegate));</example>
        public IXPathNavigable Execute(IDavRequestBodyWriter bodyWriter)
        {
            XmlDocument xdoc = null;
            // The cached request is fetched first so that the body writer and the header log act
            // on the same object that is sent.
            HttpWebRequest request = Request;

            // The body has to be written before GetResponse. A null writer sends no body.
            if (bodyWriter != null) {
                bodyWriter.Write(request);
            }

            // Authorization and cookie values are masked by LogWebHeaders.
            LogWebHeaders("Request", request.Headers);

            try {
                using (var response = (HttpWebResponse) request.GetResponse()) {
                    Status = response.StatusCode;

                    LogWebHeaders("Response", response.Headers);

                    // The whole body is read into memory before parsing.
                    var sb = new System.Text.StringBuilder();

                    using (TextReader reader = new StreamReader(response.GetResponseStream())) {
                        sb.Append(reader.ReadToEnd());
                    }

                    // Parse the response.
                    if (sb.Length > 0) {
                        xdoc = new XmlDocument();
                        try {
                            xdoc.LoadXml(sb.ToString());
                        } catch (XmlException) {
                            xdoc = null;
                        }
                    }
                }
            } catch (WebException ex) {
                // If the server answered with an error, its status is kept (a 404 gives NotFound).
                // With no response at all, such as a connection failure, Status is set to Gone.
                if (ex.Response != null) {
                    Status = ((HttpWebResponse)ex.Response).StatusCode;
                } else {
                    Status = HttpStatusCode.Gone;
                }
                // A bare throw rethrows the original WebException with its stack trace.
                throw;
            }

            LogXmlDoc(xdoc);

            return xdoc;
        }

        /// <summary>
        /// Sends this request to the <see cref="Href"/> and does not retrieve the response.
        /// </summary>
        /// <remarks>See ExecuteIgnoreResponse(IDavRequestBodyWriter) for other details.</remarks>
        /// <exception cref="WebException">if the server returned an HTTP status code other than 200 OK or 201 Created.</exception>
        public void ExecuteIgnoreResponse()
        {
            ExecuteIgnoreResponse((IDavRequestBodyWriter) null);
        }

        /// <summary>
        /// Sends this request to the Href and does not retrieve the response, writing an optional body before sending the request.
        /// </summary>
        /// <param name="bodyWriter">The object that will be called to write the request body, or null if no data is to be written.</param>
        /// <exception cref="WebException">if the server returned an HTTP status code other than 200 OK or 201 Created.</exception> 
        public void ExecuteIgnoreResponse(IDavRequestBodyWriter bodyWriter)
        {
            // Same order as Execute: the cached request, then the body, then GetResponse. The
            // response body is never read.
            HttpWebRequest request = Request;

            if (bodyWriter != null) {
                bodyWriter.Write(request);
            }

            LogWebHeaders("Request", request.Headers);

            try {
                using (var response = (HttpWebResponse) request.GetResponse()) {
                    Status = response.StatusCode;

                    LogWebHeaders("Response", response.Headers);
                }
            } catch (WebException ex) {
                if (ex.Response != null) {
                    Status = ((HttpWebResponse) ex.Response).StatusCode;
                } else {
                    Status = HttpStatusCode.Gone;
                }
                throw;
            }
        }

        /// <summary>
        /// Returns at once when debug logging is off, so no strings are formatted.
        /// </summary>
        public static void LogWebHeaders(string source, WebHeaderCollection myWebHeaderCollection)
        {
            //if debug is not enabled, return
            if (!Log.IsDebugEnabled)
                return;

            Log.Debug(string.Format(CultureInfo.InvariantCulture, "Dumping {0} Header:", source));
            for (int i = 0; i < myWebHeaderCollection.Count; i++)
            {
                string header = myWebHeaderCollection.GetKey(i);
                string[] values = myWebHeaderCollection.GetValues(header);
                if (values.Length > 0)
                {
                    Log.Debug(string.Format(CultureInfo.InvariantCulture, "The values of '{0}' header are : ", header));
                    for (int count = 0; count < values.Length; count++)
                        Log.Debug(string.Format(CultureInfo.InvariantCulture, "\t{0}", IsSensitiveHeader(header) ? "********" : values[count]));

                }
                else
                    Log.Debug("There is no value associated with the header");
            }
            Log.Debug("======================================");
        }

        /// <summary>
        /// HTTP header names are case-insensitive, hence the ordinal ignore-case comparison.
        /// </summary>
        private static bool IsSensitiveHeader(string header)
        {
            return string.Equals(header, "Authorization", StringComparison.OrdinalIgnoreCase)
                || string.Equals(header, "Proxy-Authorization", StringComparison.OrdinalIgnoreCase)
                || string.Equals(header, "Cookie", StringComparison.OrdinalIgnoreCase)
                || string.Equals(header, "Set-Cookie", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Cookie values are never written out; only the name and metadata are logged.
        /// </summary>
        public static void LogCookies(CookieCollection cookies)
        {
            //if debug is not enabled, return
            if (!Log.IsDebugEnabled)
                return;

            if (cookies.Count == 0)
            {
                Log.Debug("No cookies.");
                Log.Debug("======================================");
                return;
            }
            foreach (Cookie cook in cookies)
            {
                Log.Debug("Cookie:");
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "{0} = {1}", cook.Name, "********"));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Domain: {0}", cook.Domain));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Path: {0}", cook.Path));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Port: {0}", cook.Port));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Secure: {0}", cook.Secure));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "When issued: {0}", cook.TimeStamp));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Expires: {0} (expired? {1})", cook.Expires, cook.Expired));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Don't save: {0}", cook.Discard));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Comment: {0}", cook.Comment));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Uri for comments: {0}", cook.CommentUri));
                Log.Debug(string.Format(CultureInfo.InvariantCulture, "Version: RFC {0}", cook.Version == 1 ? "2109" : "2965"));

                Log.Debug(string.Format(CultureInfo.InvariantCulture, "String: {0}=********", cook.Name));
                Log.Debug("======================================");
            }
        }

        /// <summary>
        /// A null document logs "No xml." followed by the separator line.
        /// </summary>
        private static void LogXmlDoc(XmlDocument doc)
        {
            //if debug is not enabled, return
            if (!Log.IsDebugEnabled)
                return;

            if (doc == null)
            {
                Log.Debug("No xml.");
                Log.Debug("======================================");
                return;
            }
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            var xtw = new XmlTextWriter(sw);
            xtw.Formatting = System.Xml.Formatting.Indented;
            doc.WriteTo(xtw);
            Log.Debug(sw.ToString());
            Log.Debug("======================================");
        }
    }
}
