/*
 * Gives callers a logged-in session for a comment, alert and notification system whose endpoints
 * are found in a services registry. CreateSession first reads the registry without credentials to
 * see which logon service exists. It then builds a request adapter, using the logon ticket service
 * if listed and otherwise a token from the authentication service. The private constructor reads
 * the registry again through that adapter and loads the notification type and object type tables
 * once. Instance methods look up a service URL by its RESTServiceNames key and pass it, with the
 * adapter, to RESTCommentServiceAPI. Dispose or Logout ends the session.
 */
using GARRETRA.EC.Utilities.WIPRestServices;
using CommentPriority = GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses.CommentPriority;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;

namespace GARRETRA.EC.Directory
{
    public class RESTCommentService : IDisposable
    {
        /// <summary>
        /// Set once Dispose(bool) has run, so a second Dispose, or the finalizer after an explicit
        /// Dispose, does nothing.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// Sent as the author of new comments and used as the owner when listing alert
        /// registrations and notifications; UpdateComment uses the original comment's author
        /// instead.
        /// </summary>
        private string omrPersonName;
        /// <summary>
        /// Carries the session's authentication; every server call made by an instance goes through
        /// it, and Logout ends the session through it.
        /// </summary>
        private IRequestAdapter requestAdapter;
        /// <summary>
        /// Registry keyed by service name, as read through the authenticated adapter. Any lookup of
        /// a name the registry lacks throws KeyNotFoundException, and Logout sets this to null.
        /// </summary>
        private Dictionary<string, ServiceMetadata> authenticatedServices;
        /// <summary>
        /// Loaded once in the constructor and returned as is by RetrieveNotificationTypes; Dispose
        /// sets it to null.
        /// </summary>
        private Dictionary<string, NotificationType> notificationTypes;
        /// <summary>
        /// Loaded once in the constructor and returned as is by RetrieveObjectTypes; Dispose sets
        /// it to null.
        /// </summary>
        private Dictionary<string, ObjectType> objectTypes;

        #region Constructor

        /// <summary>
        /// Private, so instances come only from CreateSession after an adapter has been chosen. If
        /// the registry lacks the notification type or object type service, the indexer throws and
        /// no instance is returned.
        /// </summary>
        private RESTCommentService(IRequestAdapter requestAdapter, Uri registryServiceUri, string omrPersonName)
        {
            this.requestAdapter = requestAdapter;
            this.omrPersonName = omrPersonName;

            // The registry is read again here through the authenticated adapter rather than
            // reusing the anonymous copy from CreateSession.
            this.authenticatedServices =
                RESTCommentServiceAPI.RetrieveServicesRegistry(registryServiceUri, requestAdapter);

            this.notificationTypes =
                RESTCommentServiceAPI.RetrieveNotificationTypes(this.authenticatedServices[RESTServiceNames.NotificationTypeService].Uri);

            this.objectTypes =
                RESTCommentServiceAPI.RetrieveObjectTypes(this.authenticatedServices[RESTServiceNames.ObjectTypeIdentifierService].Uri);
        }

        #endregion Constructor

        #region Destructor

        /// <summary>
        /// Runs only if Dispose was never called; it passes false, so Logout is skipped and only
        /// the cached tables are dropped.
        /// </summary>
        ~RESTCommentService()
        {
            this.Dispose(false);
        }

        #endregion Destructor

        #region IDisposable Support

        /// <summary>
        /// There's a good posting on why / why not do this
        /// http://stackoverflow.com/questions/2233130/why-derive-from-idisposable-if-we-already-promote-the-pattern-calling-dispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The cleanup has already run, so the finalizer is suppressed to keep it from running
            // a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer. With disposing true it also logs out; in both cases
        /// it clears the cached tables and marks the object disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Logout makes a call through the adapter, so it happens only on explicit
                    // disposal and never on the finalizer path.
                    this.Logout();
                }

                this.notificationTypes = null;
                this.objectTypes = null;
                this.disposed = true;
            }
        }

        #endregion IDisposable Support

        #region Public Help Managing the Wiki REST Sessions

        /// <summary>
        /// Creates an authenticated session using the registry service URL string, userid, password and
        /// OMR person name.  See the Uri overload for details.
        /// </summary>
        /// <param name="registryServiceUriString"></param>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <param name="omrPersonName"></param>
        /// <returns></returns>
        public static RESTCommentService CreateSession(string registryServiceUriString, string userid, string password, string omrPersonName)
        {
            // new Uri throws for a null or malformed string before any request is sent.
            return CreateSession(new Uri(registryServiceUriString), userid, password, omrPersonName);
        }

        /// <summary>
        /// Creates an authenticated session using the registry service URI, userid, password and
        /// OMR person name.
        /// 
        /// The services registry is first retrieved without authentication.  If the LogonTicketService is available,
        /// it is used to authenticate the requests.  Otherwise, if the AuthenticationService is available, an
        /// authentication token is requested from it and used to authenticate the requests.
        /// 
        /// If neither service could be used, null is returned.
        /// </summary>
        /// <param name="registryServiceUri"></param>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <param name="omrPersonName"></param>
        /// <returns></returns>
        public static RESTCommentService CreateSession(Uri registryServiceUri, string userid, string password, string omrPersonName)
        {
            // No credentials are in use yet, so the shared unauthenticated adapter reads the
            // registry only to learn which logon services exist.
            Dictionary<string, ServiceMetadata> availableServices =
                RESTCommentServiceAPI.RetrieveServicesRegistry(registryServiceUri, UnathenticatedRequestAdapter.Instance);

            // One container per session. On the authentication service path the same container
            // goes to the token request and to the adapter, so cookies set at logon can be reused.
            CookieContainer sessionCookieContainer = new CookieContainer();
            IRequestAdapter requestAdapter = null;

            // The logon ticket service takes priority when both logon services are listed.
            if (availableServices.ContainsKey(RESTServiceNames.LogonTicketService))
            {
                requestAdapter = new LogonTicketServiceRequestAdapter(
                    availableServices[RESTServiceNames.LogonTicketService].Uri, userid, password, sessionCookieContainer);
            }
            else if (availableServices.ContainsKey(RESTServiceNames.AuthenticationService))
            {
                string authenticationToken =
                    CreateWIPSessionWithAuthenticationService(availableServices[RESTServiceNames.AuthenticationService].Uri, userid, password, sessionCookieContainer);

                // A missing token cookie leaves requestAdapter null, which leads to the null
                // return below.
                if (authenticationToken != null)
                {
                    requestAdapter = new AuthenticationServiceRequestAdapter(
                        sessionCookieContainer, authenticationToken,
                        availableServices[RESTServiceNames.AuthenticationService].Uri, registryServiceUri);
                }
            }

            RESTCommentService commentService = null;

            // Example: the registry lists only the authentication service and its response carries
            // no token cookie, so requestAdapter stays null and the caller gets null rather than
            // an exception.
            if (requestAdapter != null)
            {
                commentService = new RESTCommentService(requestAdapter, registryServiceUri, omrPersonName);
            }

            return commentService;
        }

        /// <summary>
        /// Posts the userid and password to the authentication service and returns the value of the
        /// authentication token cookie from the response, or null if the cookie is not present.
        /// </summary>
        /// <param name="authenticationServiceUri"></param>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <param name="sessionCookieContainer"></param>
        /// <returns></returns>
        private static string CreateWIPSessionWithAuthenticationService(Uri authenticationServiceUri, string userid, string password, CookieContainer sessionCookieContainer)
        {
            // Stays null unless the token cookie is found in the response.
            string authenticationToken = null;

            // SecurityElement.Escape keeps characters such as < or & in the userid or password
            // from breaking the XML body. The using block disposes the response once the cookie
            // has been read.
            using (HttpWebResponse authenticationServiceResponse =
                         WebRequestUtil.MakeHttpWebRequest(
                                   authenticationServiceUri,
                                   WebRequestMethod.POST,
                                   string.Format(CultureInfo.InvariantCulture, "<credentials><userid>{0}</userid><password>{1}</password></credentials>", SecurityElement.Escape(userid), SecurityElement.Escape(password)),
                                   "text/xml;charset=UTF-8",
                                   "application/xml",
                                   sessionCookieContainer))
            {
                // Cookies is checked for null and for emptiness before the lookup by name.
                if (authenticationServiceResponse.Cookies != null && authenticationServiceResponse.Cookies.Count > 0)
                {
                    var tokenCookie = authenticationServiceResponse.Cookies["garretra_authentication_token"];
                    if (tokenCookie != null)
                    {
                        // Quotation marks are stripped, so a cookie value written with surrounding
                        // quotes yields the bare token.
                        authenticationToken = tokenCookie.Value.Replace("\"", "");
                    }
                }
            }

            return authenticationToken;
        }

        #endregion Public Help Managing the Wiki REST Sessions

        #region API

        /// <summary>
        /// Retrieves the services registry without authentication and returns the applications
        /// listed by the configuration service.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, ApplicationElement> RetrieveAvailableApplications(Uri registryServiceUri)
        {
            // Needs no session because the registry is read anonymously. This throws
            // KeyNotFoundException if the configuration service is not listed.
            Dictionary<string, ServiceMetadata> servicesMetadata =
                RESTCommentServiceAPI.RetrieveServicesRegistry(registryServiceUri, UnathenticatedRequestAdapter.Instance);

            return RESTCommentServiceAPI.RetrieveAvailableApplications(servicesMetadata[RESTServiceNames.ConfigurationService].Uri);
        }

        /// <summary>
        /// When the caller omits them, the delivery type defaults to the enum's default value and
        /// the event name to the literal above. The URL comes from the content alert registration
        /// service.
        /// </summary>
        public AlertElement CreateAlertRegistration(long objectTypeId, string objectId, string alertName,
                                                    AlertDeliveryTypes deliveryType = default(AlertDeliveryTypes),
                                                    string eventName = "GARRETRA.CommentAdded")
        {
            return RESTCommentServiceAPI.CreateAlertRegistration(
                authenticatedServices[RESTServiceNames.ContentAlertRegistrationService].Uri,
                objectTypeId, objectId, alertName, requestAdapter, deliveryType, eventName);
        }

        /// <summary>
        /// Batch form that sends several registration requests for the same object in one call
        /// through the same service URL.
        /// </summary>
        public Dictionary<long, AlertElement> CreateAlertRegistration(long objectTypeId, string objectId,
                                                                      AlertRegistrationCreationRequestElement[] alertCreationRequests)
        {
            return RESTCommentServiceAPI.CreateAlertRegistration(
                authenticatedServices[RESTServiceNames.ContentAlertRegistrationService].Uri,
                objectTypeId, objectId, alertCreationRequests, requestAdapter);
        }

        /// <summary>
        /// No registry lookup is made here; the comment element and the adapter are passed straight
        /// to the API.
        /// </summary>
        public AttachmentItemMetadata CreateAttachmentFor(CommentElement comment, string pathname, string description)
        {
            return RESTCommentServiceAPI.CreateAttachmentFor(comment, pathname, description, requestAdapter);
        }

        public CommentElement CreateComment(long objectTypeId, string objectId, long parentId,
            CommentPriority priority, string subject, string commentBody)
        {
            // The author is this session's omrPersonName.
            return RESTCommentServiceAPI.CreateComment(
                this.authenticatedServices[RESTServiceNames.CommentService].Uri,
                objectTypeId, objectId, parentId, priority, this.omrPersonName, subject, commentBody, requestAdapter);
        }

        public void DeleteAlertRegistrationOnServer(AlertElement alert)
        {
            RESTCommentServiceAPI.DeleteAlertRegistrationOnServer(alert, requestAdapter);
        }

        public void DeleteAttachmentItemOnServer(CommentElement comment, long attachmentId)
        {
            RESTCommentServiceAPI.DeleteAttachmentItemOnServer(comment, attachmentId, requestAdapter);
        }

        public void DeleteCommentOnServer(CommentElement comment)
        {
            RESTCommentServiceAPI.DeleteCommentOnServer(comment, requestAdapter);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that is not in the registry.
        /// </summary>
        public ServiceMetadata GetServiceMetadataFor(string serviceName)
        {
            return this.authenticatedServices[serviceName];
        }

        /// <summary>
        /// Ends the session through the adapter and drops the registry. Afterward, methods that
        /// look up a service URL cannot be used, while the cached type tables stay until Dispose.
        /// Calling it twice calls the adapter's Logout twice.
        /// </summary>
        public void Logout()
        {
            if (requestAdapter != null)
            {
                requestAdapter.Logout();
                authenticatedServices = null;
            }
        }

        /// <summary>
        /// Uses the session adapter with XML content and accept types and passes null as the cookie
        /// container. The caller must dispose the returned response.
        /// </summary>
        public HttpWebResponse MakeHttpWebRequest(Uri requestUri, WebRequestMethod requestMethod = WebRequestMethod.GET, string requestPayload = null)
        {
            return requestAdapter.MakeHttpWebRequest(requestUri, requestMethod, requestPayload, "text/xml;charset=UTF-8", "application/xml", null);
        }

        /// <summary>
        /// Lists the registrations owned by this session's person name, unlike the overload below,
        /// which lists them for one object.
        /// </summary>
        public Dictionary<long, AlertElement> RetrieveAlertRegistrations()
        {
            return RESTCommentServiceAPI.RetrieveAlertRegistrations(
                 authenticatedServices[RESTServiceNames.AlertRegistrationService].Uri,
                 this.omrPersonName, requestAdapter);
        }

        public Dictionary<long, AlertElement> RetrieveAlertRegistrations(long objectTypeId, string objectId)
        {
            return RESTCommentServiceAPI.RetrieveAlertRegistrations(authenticatedServices[RESTServiceNames.ContentAlertRegistrationService].Uri, objectTypeId, objectId, requestAdapter);
        }

        /// <summary>
        /// The comment element and the adapter are passed straight to the API without a registry
        /// lookup.
        /// </summary>
        public Dictionary<long, AttachmentItemMetadata> RetrieveAttachmentMetadataCollection(CommentElement comment)
        {
            return RESTCommentServiceAPI.RetrieveAttachmentMetadataCollection(comment, requestAdapter);
        }

        /// <summary>
        /// Same result as the static overload, but it uses the registry already read through this
        /// session.
        /// </summary>
        public Dictionary<string, ApplicationElement> RetrieveAvailableApplications()
        {
            return RESTCommentServiceAPI.RetrieveAvailableApplications(authenticatedServices[RESTServiceNames.ConfigurationService].Uri);
        }

        public Dictionary<long, CommentElement> RetrieveComments(long objectTypeId, string objectId)
        {
            return RESTCommentServiceAPI.RetrieveComments(authenticatedServices[RESTServiceNames.CommentService].Uri, objectTypeId, objectId, requestAdapter);
        }

        /// <summary>
        /// Unpacks the object's type id and id into the overload below.
        /// </summary>
        public CommentSummaryInfoElement RetrieveCommentSummaryInfoFor(ObjectElement objectElement)
        {
            return this.RetrieveCommentSummaryInfoFor(objectElement.ObjectTypeId, objectElement.ObjectId);
        }

        public CommentSummaryInfoElement RetrieveCommentSummaryInfoFor(long objectTypeId, string objectId)
        {
            return RESTCommentServiceAPI.RetrieveCommentSummaryInfoFor(
                this.authenticatedServices[RESTServiceNames.CommentService].Uri,
                objectTypeId, objectId, requestAdapter);
        }

        /// <summary>
        /// Batch form for several objects in one call; it uses the same comment service URL as the
        /// single-object overloads.
        /// </summary>
        public Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(ObjectElement[] objectElements)
        {
            return RESTCommentServiceAPI.RetrieveCommentSummaryInfoFor(
                authenticatedServices[RESTServiceNames.CommentService].Uri,
                objectElements, requestAdapter);
        }

        public Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(long objectTypeId, string[] objectIds)
        {
            return RESTCommentServiceAPI.RetrieveCommentSummaryInfoFor(
                authenticatedServices[RESTServiceNames.CommentService].Uri,
                objectTypeId, objectIds, requestAdapter);
        }

        /// <summary>
        /// A null notificationTypesOfInterest is passed to the API unchanged.
        /// </summary>
        public Dictionary<long, NotificationElement> RetrieveNotifications(Int16[] notificationTypesOfInterest = null)
        {
            return RESTCommentServiceAPI.RetrieveNotifications(
                            authenticatedServices[RESTServiceNames.NotificationService].Uri,
                    this.omrPersonName, requestAdapter, notificationTypesOfInterest);
        }
        /// <summary>
        /// Returns the table loaded by the constructor without a new request; it is null after
        /// Dispose.
        /// </summary>
        public Dictionary<string, NotificationType> RetrieveNotificationTypes()
        {
            return this.notificationTypes;
        }

        public Dictionary<string, ObjectType> RetrieveObjectTypes()
        {
            return this.objectTypes;
        }

        /// <summary>
        /// Returns the field itself, not a copy, and it is null after Logout.
        /// </summary>
        public Dictionary<string, ServiceMetadata> RetrieveServicesRegistry()
        {
            return authenticatedServices;
        }

        /// <summary>
        /// The attachment element and the adapter are passed straight to the API without a registry
        /// lookup.
        /// </summary>
        public void SaveAttachmentContentTo(string pathname, AttachmentItemMetadata attachmentItem)
        {
            RESTCommentServiceAPI.SaveAttachmentContentTo(pathname, attachmentItem, requestAdapter);
        }

        /// <summary>
        /// Updates the Priority, Subject (Title) and comment body (sometimes called Description) of the comment,
        /// keeping the original comment's author.
        /// </summary>
        /// <param name="originalComment"></param>
        /// <param name="parentId"></param>
        /// <param name="priority"></param>
        /// <param name="subject"></param>
        /// <param name="commentBody"></param>
        /// <returns></returns>
        public CommentElement UpdateComment(CommentElement originalComment, long parentId,
                 CommentPriority priority, string subject, string commentBody)
        {
            // Passes originalComment.Author instead of omrPersonName, so an update through this
            // session keeps the first author. A null originalComment throws NullReferenceException
            // here.
            return RESTCommentServiceAPI.UpdateComment(
                            originalComment, parentId, priority, originalComment.Author, subject, commentBody, requestAdapter);
        }

        #endregion API
    }
}
