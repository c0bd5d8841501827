/*
 * Request adapter that sends requests without session credentials by passing both request forms
 * straight to WebRequestUtil. The single shared instance is used for anonymous registry reads.
 */
using System;
using System.Net;
using GARRETRA.EC.Utilities.WIPRestServices;

namespace GARRETRA.EC.Directory
{
    public class UnathenticatedRequestAdapter : IRequestAdapter
    {
        /// <summary>
        /// Public and not readonly, so the shared instance can be replaced by assignment; Instance
        /// returns whatever this field currently holds.
        /// </summary>
        public static IRequestAdapter _instance = new UnathenticatedRequestAdapter();

        public static IRequestAdapter Instance
        {
            get { return _instance; }
        }

        public HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod = WebRequestMethod.GET,
                                                                       string requestPayload = null,
                                                                       string requestContentType = "text/xml;charset=UTF-8",
                                                                       String acceptHeaderType = "application/xml",
                                                                       CookieContainer sessionCookieContainer = null)
        {
            // The cookie container argument is accepted but not passed on, so these requests carry
            // no cookies.
            return WebRequestUtil.MakeHttpWebRequest(requestUri, requestMethod, requestPayload, requestContentType, acceptHeaderType);
        }

        public HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod, System.IO.Stream requestPayloadStreamToCopyFrom, string requestContentType)
        {
            return WebRequestUtil.MakeHttpWebRequest(requestUri, requestMethod, requestPayloadStreamToCopyFrom, requestContentType);
        }

        public void Logout()
        {
            // There is no session to end, so this always throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
