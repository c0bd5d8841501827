/*
 * Builds and sends one HttpWebRequest and returns its response. One form takes an optional string
 * body encoded as UTF-8, and the other copies the body from a stream. The HTTP method name is the
 * name of the WebRequestMethod value. The caller owns the returned response and must dispose it.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using GARRETRA.EC.Utilities.WIPRestServices;

namespace GARRETRA.EC.Directory
{
    public static class WebRequestUtil
    {
        public static HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod = WebRequestMethod.GET,
                                                                       string requestPayload = null,
                                                                       string requestContentType = "text/xml;charset=UTF-8",
                                                                       String acceptHeaderType = "application/xml",
                                                                       CookieContainer sessionCookieContainer = null)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUri);
            webRequest.Method = requestMethod.ToString();
            // With a null container the request neither sends nor stores cookies.
            webRequest.CookieContainer = sessionCookieContainer;

            // The content type is set only for POST and PUT, and the Accept header only for DELETE
            // and GET; any other method gets neither.
            switch (requestMethod)
            {
                case WebRequestMethod.POST:
                case WebRequestMethod.PUT:
                    webRequest.ContentType = requestContentType;

                    // A null or empty payload writes no body and sets no ContentLength.
                    if (!string.IsNullOrEmpty(requestPayload))
                    {
                        UTF8Encoding encoding = new UTF8Encoding();
                        byte[] postBuffer = encoding.GetBytes(requestPayload);
                        // ContentLength is the UTF-8 byte count, not the string length; for
                        // example, a single é is one character but two bytes.
                        webRequest.ContentLength = postBuffer.LongLength;

                        using (Stream postStream = webRequest.GetRequestStream())
                        {
                            postStream.Write(postBuffer, 0, postBuffer.Length);
                            postStream.Close();
                        }
                    }
                    break;

                case WebRequestMethod.DELETE:
                case WebRequestMethod.GET:
                    webRequest.Accept = acceptHeaderType;
                    break;
            }

            // GetResponse throws WebException for HTTP error statuses, so callers see failures as
            // exceptions rather than as responses.
            return webRequest.GetResponse() as HttpWebResponse;
        }

        public static HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod,
                                                                Stream requestPayloadStreamToCopyFrom,
                                                                string requestContentType, CookieContainer sessionCookieContainer = null)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(requestUri);
            webRequest.Method = requestMethod.ToString();
            webRequest.CookieContainer = sessionCookieContainer;

            switch (requestMethod)
            {
                case WebRequestMethod.POST:
                case WebRequestMethod.PUT:
                    webRequest.ContentType = requestContentType;

                    // Copies the stream from its current position to its end.
                    using (Stream postStream = webRequest.GetRequestStream())
                    {
                        requestPayloadStreamToCopyFrom.CopyTo(postStream);
                        postStream.Close();
                    }
                    break;

                // Only POST and PUT take a stream body; any other method throws before the request
                // is sent.
                default:
                    throw new InvalidOperationException();
            }

            return webRequest.GetResponse() as HttpWebResponse;
        }
    }
}
