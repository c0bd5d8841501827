/*
 * Opens and closes a session with the authentication service. CreateWIPSession posts XML
 * credentials and returns the token found in a named response cookie, and DeleteWIPSession sends
 * DELETE to the service URI with that token appended as a path segment. The same cookie container
 * is passed to both, so session cookies carry across the calls.
 */
using System;
using System.Globalization;
using System.Net;

using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    public static class RESTAuthenticationServiceProxy
    {
        public static string CreateWIPSession(Uri authenticationServiceUri, string userid, string password, CookieContainer sessionCookieContainer)
        {
            // SecurityElement.Escape turns <, >, &, quotes and apostrophes into entities, so a
            // password such as a<b stays text inside its element instead of breaking the XML.
            string requestBodyXml = string.Format(CultureInfo.InvariantCulture, "<credentials><userid>{0}</userid><password>{1}</password></credentials>", System.Security.SecurityElement.Escape(userid), System.Security.SecurityElement.Escape(password));
            string token = null;
            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                        authenticationServiceUri, WebRequestMethod.POST, requestBodyXml, "application/xml", sessionCookieContainer))
            {
                if (webResponse.Cookies != null)
                {
                    if (webResponse.Cookies.Count > 0)
                    {
                        // find the cookie with the token
                        Cookie garretraToken = webResponse.Cookies["garretra_authentication_token"];
                        if (garretraToken != null)
                        {
                            // Quotes are stripped from the value, so a cookie sent as "abc" yields
                            // abc; null is returned when the response carries no such cookie.
                            token = garretraToken.Value.Replace("\"", "");
                        }
                    }
                }
            }

            return token;
        }

        public static void DeleteWIPSession(Uri authenticationServiceUri, string authenticationTokenValue, CookieContainer sessionCookieContainer)
        {
            string deleteUriSpec = "{0}/{1}";
            // For example, a service URI ending in /sessions with token abc gives /sessions/abc.
            deleteUriSpec = string.Format(CultureInfo.InvariantCulture, deleteUriSpec, new object[] { authenticationServiceUri.OriginalString, authenticationTokenValue });

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
               new Uri(deleteUriSpec), WebRequestMethod.DELETE, null, "application/xml", sessionCookieContainer))
            {
                // above call, will throw a WebException exception if a problem occurred so no need to parse the response, just close it
            }
        }
    }
}
