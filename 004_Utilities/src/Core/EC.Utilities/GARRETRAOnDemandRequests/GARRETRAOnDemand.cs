/*
 * Fetches status information about an OnDemand server over HTTP and turns the XML reply into a
 * ServerInfo. RetrieveServerInfo checks the host and port, builds the request address with
 * GetServerUri and sends a GET through RESTCommonServicesAPIs.MakeHttpWebRequest. A ServerInfo is
 * built only from a 200 OK reply; any other outcome returns null. No state is shared between
 * calls.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Net;
using System.IO;
using GARRETRA.EC.Utilities.GARRETRAOnDemand.DataObjectClasses;
using GARRETRA.EC.Utilities.WIPRestServices;


namespace GARRETRA.EC.Utilities.GARRETRAOnDemand
{
    /// <summary>
    /// This class methods are static for ease of use.
    /// </summary>
    public class GARRETRAOnDemand
    {
        #region Internal Interfaces

        /// <summary>
        /// Get information about the GARRETRAOnDemand server
        /// </summary>
        /// <returns>Server information</returns>
        public static ServerInfo RetrieveServerInfo(string sClientName
                                                  , string eClientVariant    
                                                  , string sClientVersion
                                                  , string sClientOS
                                                  , string sClientIP
                                                  , string sUserid
                                                  , string sClientLocal
                                                  , string sGARRETRAOnDemandHost
                                                  , string sGARRETRAOnDemandPort
                                                  , string sOptionalNameValuePairs = null)
        {
            // Stays null when the response is missing, is not 200 OK, or holds no element, so
            // callers must check for null.
            ServerInfo siGARRETRAOnDemandServer = null;

            // Host and port are required because both go straight into the URL; null or empty
            // input fails here, before any request is made.
            if (string.IsNullOrEmpty(sGARRETRAOnDemandHost))
            {
                throw new ArgumentNullException("GARRETRA OnDemand host name may not be null or empty.");
            }

            if (string.IsNullOrEmpty(sGARRETRAOnDemandPort))
            {
                throw new ArgumentNullException("GARRETRA OnDemand port may not be null or empty.");
            }

            Uri uriServer = GetServerUri(sClientName
                                       , eClientVariant
                                       , sClientVersion
                                       , sClientOS
                                       , sClientIP
                                       , sUserid
                                       , sClientLocal
                                       , sGARRETRAOnDemandHost
                                       , sGARRETRAOnDemandPort
                                       , sOptionalNameValuePairs);


            // GET request sent with "application/xml"; the using block disposes the response even
            // when the status is not OK.
            using (HttpWebResponse hwrServerResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(uriServer,
                                                                                                WebRequestMethod.GET,
                                                                                                null, "application/xml", null))
            {
                if ((hwrServerResponse != null) &&
                    (hwrServerResponse.StatusCode == HttpStatusCode.OK))
                {
                    using (Stream sResponseStream = hwrServerResponse.GetResponseStream())
                    {
                    // The reader wraps the response stream, and both are disposed in reverse order
                    // when reading ends.
                    using (XmlReader xrResponseReader = XmlReader.Create(sResponseStream))
                    {
                        // Position the XmlReader where we want to start reading
                        xrResponseReader.MoveToContent();

                        // XNode.ReadFrom consumes one whole node and moves the reader past it, so
                        // this loop walks the top-level nodes until EOF.
                        while (!xrResponseReader.EOF)
                        {
                            XElement xeResponseElement = XNode.ReadFrom(xrResponseReader) as XElement;

                            // Text or other non-element nodes cast to null and are skipped; if
                            // several elements appear, the last one read becomes the result.
                            if (xeResponseElement != null)
                                siGARRETRAOnDemandServer = new ServerInfo(xeResponseElement);
                        }    
                    }
                    }
                } 
            }

            // Holds the parsed server data, or null when no usable OK response was read.
            return siGARRETRAOnDemandServer;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Format the URI request
        /// </summary>
        /// <param name="sClientName"></param>
        /// <param name="eClientVariant"></param>
        /// <param name="sClientVersion"></param>
        /// <param name="sClientOS"></param>
        /// <param name="sClientIP"></param>
        /// <param name="sUserid"></param>
        /// <param name="sClientLocal"></param>
        /// <param name="sGARRETRAOnDemandHost"></param>
        /// <param name="sGARRETRAOnDemandPort"></param>
        /// <param name="sOptionalNameValuePairs"></param>
        /// <returns></returns>
        private static Uri GetServerUri(string sClientName
                                      , string eClientVariant
                                      , string sClientVersion
                                      , string sClientOS
                                      , string sClientIP
                                      , string sUserid
                                      , string sClientLocal
                                      , string sGARRETRAOnDemandHost
                                      , string sGARRETRAOnDemandPort
                                      , string sOptionalNameValuePairs = null)
        {
            // The placeholders are not in argument order: {5} is the OS, {6} the IP, {7} the user
            // id and {8} the locale, so clientIpAddr receives sClientIP and clientOS receives
            // sClientOS. sOptionalNameValuePairs is appended directly after the user id with no
            // separator, so it must start with "&". For example, "&mode=x" gives
            // "...&userid=u1&mode=x". A null value formats as an empty string and adds nothing.
            string sURL = 
                            string.Format("http://{0}:{1}/odaClientInfo/server?clientName={2}&clientVariant={3}&clientVersion={4}&clientIpAddr={6}&clientOS={5}&clientLocale={8}&userid={7}{9}",
                                          sGARRETRAOnDemandHost,
                                          sGARRETRAOnDemandPort,
                                          sClientName,                             
                                          eClientVariant,
                                          sClientVersion,
                                          sClientOS,
                                          sClientIP,
                                          sUserid,
                                          sClientLocal,
                                          sOptionalNameValuePairs);

            // The Uri constructor throws UriFormatException if the host or port produce an invalid
            // address.
            return new Uri(sURL);
        }

        #endregion
    }
}
