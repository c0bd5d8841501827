using System;
using System.Net;
using System.IO;
using System.Web;
using GARRETRA.EC.Utilities.WIPRestServices;

namespace GARRETRA.EC.Directory
{

    /// <summary>
    /// This class is a request adapter for using the Logon Ticket Service to make
    /// service requests with a ticket.
    /// </summary>
    public class LogonTicketServiceRequestAdapter : IRequestAdapter
    {
        private Uri _logonTicketServiceUri;

        private Uri _ticketGrantingTicketUri;

        private CookieContainer _sessionCookieContainer;

        /// <summary>
        /// This is the constructor for the Logon Ticket Service request adapter.
        /// </summary>
        /// <param name="logonTicketServiceUri">The URI to the LogonTicketService.</param>
        /// <param name="username">The user name for authenticating with the Logon Ticket Service.</param>
        /// <param name="password">The password for authenticating with the Logon Ticket Service.</param>
        public LogonTicketServiceRequestAdapter( Uri logonTicketServiceUri, string username, string password, CookieContainer sessionCookieContainer )
        {

            // Initialize class variables.
            _logonTicketServiceUri = logonTicketServiceUri;
            _sessionCookieContainer = sessionCookieContainer;

            // Request the ticket granting ticket (TGT).
            RequestTicketGrantingTicketResource( username, password );

        }


        /// <summary>
        /// This method makes an HTTP request for a given URI.  
        /// </summary>
        /// <param name="requestUri">A URI for the request.  This can be an absolute URI or a relative URI that can be combined with the BaseUri.</param>
        /// <param name="requestMethod">The request method - i.e.GET, POST, etc.</param>
        /// <param name="requestPayload">Payload for POST request.  This will be the HTTP body.</param>
        /// <param name="requestContentType">Content type value for request header.</param>
        /// <param name="acceptHeaderType">Accept header value for the request header.  This defaults to XML.</param>
        /// <param name="sessionCookieContainer">Passed in to share the session cookie across all web requests of a session.  If this is null, the cookie container on the connection will be passed in.</param>
        /// <returns>HttpWebResponse object.</returns>
        public HttpWebResponse MakeHttpWebRequest( Uri requestUri, 
                                WebRequestMethod requestMethod = WebRequestMethod.GET, 
                                string requestPayload = null, 
                                string requestContentType = "text/xml;charset=UTF-8", 
                                string acceptHeaderType = "application/xml", 
                                CookieContainer sessionCookieContainer = null)
        {

            // Request a service ticket from LogonTicketService using the TGT
            Uri requestUriWithTicket = AddServiceTicketToUri(requestUri);

            // Make the request.
            HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest( requestUriWithTicket, requestMethod, requestPayload, requestContentType, acceptHeaderType, _sessionCookieContainer );

            return response;
        }

        /// <summary>
        /// This method makes an HTTP request for a given URI.  
        /// </summary>
        /// <param name="requestUri">A URI for the request.  This can be an absolute URI or a relative URI that can be combined with the BaseUri.</param>
        /// <param name="requestMethod">The request method - i.e.GET, POST, etc.</param>
        /// <param name="requestPayloadStreamToCopyFrom">Use a stream for the request payload to avoid loading the entire content in memory.</param>
        /// <param name="requestContentType">Content type value for request header.</param>
        /// <returns>HttpWebResponse object.</returns>
        public HttpWebResponse MakeHttpWebRequest(Uri requestUri,
                                WebRequestMethod requestMethod,
                                Stream requestPayloadStreamToCopyFrom,
                                string requestContentType)
        {

            // Request a service ticket from LogonTicketService using the TGT
            Uri requestUriWithTicket = AddServiceTicketToUri(requestUri);

            // Make the request.
            HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(requestUriWithTicket, requestMethod, requestPayloadStreamToCopyFrom, requestContentType, _sessionCookieContainer);

            return response;
        }

        /// <summary>
        /// Requests a ticket granting ticket (TGT) from the LogonTicketService.
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        private void RequestTicketGrantingTicketResource( string username, string password )
        {

            // Setup a URI variable for the TGT.
            Uri ticketGrantingTicketUri = null;

            // Construct the request payload.
            string requestPayload = string.Format("username={0}&password={1}", HttpUtility.UrlEncode(username), HttpUtility.UrlEncode(password));

            // Make a request to the LogonTicketService to obtain the TGT.
            using (HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest( _logonTicketServiceUri, WebRequestMethod.POST, requestPayload, "application/x-www-form-urlencoded", "text/plain", _sessionCookieContainer ) )
            {
                if( HttpStatusCode.Created == response.StatusCode ) // Expecting "201 (Created)".
                {
                    // Get the value of the "location" header, which contains the URI of the new RESTful resource.
                    string location = response.GetResponseHeader("location");
                    // Capture the URI of the TGT.
                    ticketGrantingTicketUri = new Uri(location);
                }

            }

            // Save the TGT URI to a class variable.
            _ticketGrantingTicketUri = ticketGrantingTicketUri;

        }

        /// <summary>
        /// A small method that consolidates the return of a Uri with a service ticket on the end.
        /// </summary>
        /// <param name="requestUri">The URI to add the ticket to</param>
        /// <returns>The URI with a ticket appended to the end of it.</returns>
        private Uri AddServiceTicketToUri(Uri requestUri)
        {
            Uri requestUriWithTicket;
            string serviceTicket = RequestServiceTicket(requestUri.ToString());
            if (string.IsNullOrEmpty(serviceTicket))
            {
                // No ticket has been requested, simply pass in the request URI.
                requestUriWithTicket = requestUri;
            }
            else
            { // Build a new URI that contains both the request URI and the ticket.
                if( string.IsNullOrEmpty(requestUri.Query) )
                {
                    requestUriWithTicket = new Uri( requestUri.ToString() + "?ticket=" + serviceTicket );
                }
                else
                {
                    // There is already some query values to the request uri, simply add the ticket to the end.
                    requestUriWithTicket = new Uri( requestUri.ToString() + "&ticket=" + serviceTicket );
                }
            }

            return requestUriWithTicket;
        }

        /// <summary>
        /// This method makes a request for a Service Ticket (ST) by using the logon ticket (TGT).
        /// </summary>
        /// <param name="serviceUri">Service URI for which the service ticket is requested.</param>
        private string RequestServiceTicket( string serviceUri )
        {

            string ticket = "";

            // Construct the request payload.
            string requestPayload = string.Format("service={0}", HttpUtility.UrlEncode(serviceUri));

            // Call Logon Ticket Service to request a service ticket.
            if ((Uri)null != _ticketGrantingTicketUri)
            {
                try
                {
                    using (HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(_ticketGrantingTicketUri, WebRequestMethod.POST, requestPayload, "application/x-www-form-urlencoded", "text/plain", _sessionCookieContainer))
                    {
                        if (response.StatusCode == HttpStatusCode.OK) // Expecting "200 (OK)".
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            {
                                using (StreamReader reader = new StreamReader(responseStream))
                                {
                                    ticket = reader.ReadToEnd();
                                }
                            }
                        }
                    }
                }
                catch (WebException) // The ticket granting ticket may have expired.
                {
                }
            }

            return ticket;

        }

        /// <summary>
        /// Disables the authentication ticket used by this service.
        /// </summary>
        public void Logout()
        {
            if ((Uri)null != _ticketGrantingTicketUri)
            {
                using (WebRequestUtil.MakeHttpWebRequest(_ticketGrantingTicketUri, WebRequestMethod.DELETE, null, "text/xml;charset=UTF-8", "application/xml", _sessionCookieContainer))
                {
                    // just a delete
                }
                _ticketGrantingTicketUri = null;    // Next time, this connection should request a new ticket granting ticket.
            }
        }
    }
}
