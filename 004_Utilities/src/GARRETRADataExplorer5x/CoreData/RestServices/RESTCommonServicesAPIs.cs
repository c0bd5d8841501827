namespace GARRETRA.EC.Utilities.WIPRestServices
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    /// <summary>
    /// The common methods used to handle low-level REST service calls
    /// </summary>
    public static class RESTCommonServicesAPIs
    {
        /// <summary>
        /// Makes the http/https web request.
        /// </summary>
        /// <param name="requestUri">The request URI.</param>
        /// <param name="requestMethod">The request method.</param>
        /// <param name="requestPayload">The request payload.</param>
        /// <param name="acceptHeaderType">The accept header type.</param>
        /// <param name="sessionCookieContainer">http session cookie for service access.</param>
        /// <returns>The http/https web response.</returns>
        public static HttpWebResponse MakeHttpWebRequest(
                            Uri requestUri,
                            WebRequestMethod requestMethod = WebRequestMethod.GET,
                            string requestPayload = null,
                            string acceptHeaderType = "application/xml",
                            CookieContainer sessionCookieContainer = null)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUri);

            webRequest.Method = requestMethod.ToString();
            webRequest.CookieContainer = sessionCookieContainer;
            switch (requestMethod)
            {
                case WebRequestMethod.GET:
                case WebRequestMethod.DELETE:
                    webRequest.Accept = acceptHeaderType;
                    break;
                case WebRequestMethod.POST:
                case WebRequestMethod.PUT:
                    webRequest.ContentType = "text/xml;charset=UTF-8";
                    if (!string.IsNullOrEmpty(requestPayload))
                    {
                        var content = Encoding.UTF8.GetBytes(requestPayload);
                        webRequest.ContentLength = content.Length;
                        using (var stream = webRequest.GetRequestStream())
                        {
                            stream.Write(content, 0, content.Length);
                        }
                    }
                    break;
                default:
                    break;
            }

            HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();
            return httpWebResponse;
        }
    }
}
