using System;
using System.IO;
using System.Net;
using WebRequestMethod = GARRETRA.EC.Utilities.WIPRestServices.WebRequestMethod;

namespace GARRETRA.EC.Directory
{
    /// <summary>
    /// Makes the HTTP requests of the WIP REST client the way one authentication scheme needs them
    /// (none, an authentication token cookie, or a logon ticket), and ends that scheme's session.
    /// </summary>
    public interface IRequestAdapter
    {
        HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod, string requestPayload,
                                           string requestContentType, string acceptHeaderType, CookieContainer sessionCookieContainer);

        HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod, Stream requestPayloadStreamToCopyFrom, string requestContentType);

        void Logout();
    }
}
