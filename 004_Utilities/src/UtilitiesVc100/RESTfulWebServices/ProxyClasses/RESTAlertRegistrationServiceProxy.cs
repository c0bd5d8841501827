using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;

using log4net;

using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;
using GARRETRA.EC.GARRETRAWebExtensions;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
	/// <summary>
	///   Creates, retrieves, or removes a content alert registration by an authenticated user.
	/// </summary>
	public static class RESTAlertRegistrationServiceProxy
	{
		/// <summary>
		///   Creates an alert registration for the specified object and alert details.
		/// </summary>
		/// <param name="contentAlertRegistrationServiceUri">
		///   The URI for content alert registration service specific to an object type.  The URI is formatted with
		///     object type ID and object ID, as an example, "http://server/appName/contentAlerts/{object-type-id}/{object-id}"
		///   where we have <code>{object-type-id}</code> and <code>{object-id}</code> in the API so to facilitate
		///   creation of object-specific alert registration.
		/// </param>
		/// <param name="objectTypeId">The object type ID of the object for which the registration is to be retrieved.</param>
		/// <param name="objectId">The object ID of the object for which the registration is to be retrieved.</param>
		/// <param name="alertName">
		///   The user-specified name of the content alert being created. The name is used solely for the user's UI display.
		/// </param>
		/// <param name="sessionCookieContainer">
		///   The session cookie container to be used in the HTTP request to the service.
		/// </param>
		/// <param name="deliveryType">
		///   Specifies the notification delivery type for the notifications. The default is to let the user
		///     preference to decide the delivery type.
		/// </param>
		/// <param name="eventName">
		///   The well-defined content event name for the content alert in the form of
		///     "<c>GARRETRA.CommentAdded</c>".  See more information on event names in the available content event types.
		/// </param>
		/// <returns>
		///   The created alert registration element.  The method returns <c>null</c> if the alert registration was
		///     not created.
		/// </returns>
		public static AlertElement CreateAlertRegistration(Uri contentAlertRegistrationServiceUri,
			long objectTypeId, string objectId, string alertName, CookieContainer sessionCookieContainer,
			AlertDeliveryTypes deliveryType = AlertDeliveryTypes.UserPreference,
			string eventName = "GARRETRA.CommentAdded")
		{
			/*
			 * Create the content alert registration service URI to be used in an HTTP-POST request.
			 */
			var uriString = new StringBuilder(contentAlertRegistrationServiceUri.OriginalString);
			// OriginalString keeps the {object-type-id} and {object-id} placeholders exactly as
			// the caller wrote them. The escaped forms of a Uri may percent-encode the braces, and
			// then these Replace calls would find nothing. StringBuilder.Replace changes every
			// occurrence and leaves the text alone if a placeholder is absent.
			uriString.Replace("{object-type-id}",
				objectTypeId.ToString(CultureInfo.InvariantCulture));
			// The object ID goes through EscapeObjectIdForUrl because it can contain path
			// characters. The sample responses show an ID starting with a slash carried as %2F.
			uriString.Replace("{object-id}",
				GARRETRA.EC.GARRETRAWebExtensions.Util.EscapeObjectIdForUrl(objectId));

			/*
			 * Create the request entity body element for the HTTP-POST.
			 *
			 * <contentAlerts><contentAlert><deliveryType>2</deliveryType><eventName>GARRETRA.CommentAdded</eventName>
			 *   <name>Alert name</name></contentAlert></contentAlerts>
			 */
			var sb = new StringBuilder();
			sb.Append("<contentAlerts><contentAlert>");
			// The enum is sent as its integer value, formatted with the invariant culture so the
			// digits do not depend on the thread culture. In the example, a delivery type of 2
			// becomes <deliveryType>2</deliveryType>.
			sb.AppendFormat("<deliveryType>{0}</deliveryType>", ((int) deliveryType).ToString(CultureInfo.InvariantCulture));
			sb.AppendFormat("<eventName><![CDATA[{0}]]></eventName>", eventName);
			// The alert name is user text, so it goes through EscapeCData before being placed
			// inside the CDATA section. The event name is placed inside the CDATA section as
			// given.
			sb.AppendFormat("<name><![CDATA[{0}]]></name>", RESTCommentServiceProxy.EscapeCData(alertName));
			sb.Append("</contentAlert></contentAlerts>");

			// Disposing the response inside the using block releases the underlying connection
			// even when parsing throws.
			using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(new Uri(uriString.ToString()),
				WebRequestMethod.POST, sb.ToString(), "application/xml", sessionCookieContainer))
			{
				using (Stream stream = httpWebResponse.GetResponseStream())
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						// Skips the XML declaration and the xml-stylesheet processing instruction,
						// so the reader starts on the root element. In the shown response the root
						// is the contentAlert itself, so the first loop pass already matches it.
						reader.MoveToContent();

						/*
						 * Example of content element response body:
						 *
						 * <?xml-stylesheet type="text/xsl" href="/GARRETRAContentServer/style/AlertRegistrationElement.xsl"?>
						 *	<contentAlert href="/GARRETRAContentServer/services/contentAlerts/18/%2FWebInfrastructurePlatformPortal%2520/alerts/905">
						 *		<deliveryType>1</deliveryType>
						 *		<eventName>GARRETRA.CommentAdded</eventName>
						 *		<lastBeaconTime>2009-04-20T19:38:36.603Z</lastBeaconTime>
						 *		<lastPolled>2009-04-20T19:38:36.603Z</lastPolled>
						 *		<name>Alert name</name>
						 *		<nextBeaconTime>2009-04-20T20:38:36.603Z</nextBeaconTime>
						 *		<nextPoll>2009-04-20T20:38:36.603Z</nextPoll>
						 *		<objectType>18</objectType>
						 *		<originalDeliveryType>1</originalDeliveryType>
						 *		<poll xsi:nil="true"/>
						 *		<propagationLevel>2</propagationLevel>
						 *		<registrationTime>2009-04-20T19:38:36.603Z</registrationTime>
						 *		<timeStarted>2009-04-20T19:38:36.603Z</timeStarted>
						 *		<link method="DELETE" rel="delete" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905"/>
						 *		<link method="PUT" rel="edit" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905"/>
						 *		<link rel="edit-form" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905/form" type="application/vdn.com.garretra.wip.rest-services-form+xml"/>
						 * </contentAlert>
						 */
						while (!reader.EOF)
						{
							// The first contentAlert found is returned, and the rest of the stream
							// is never read.
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "contentAlert")
							{
								// XNode.ReadFrom consumes the whole element and leaves the reader
								// on the node after its end tag, so this branch must not call Read
								// as well. A second Read would skip a sibling.
								var alertElementXElement = XNode.ReadFrom(reader) as XElement;
								var alertElement = new AlertElement(alertElementXElement);
								return alertElement;
							}
							else
							{
								// Only non-matching nodes are stepped over one at a time. Without
								// this advance the loop would spin on the same node forever.
								reader.Read();
							}
						}
					}
				}
			}

			// Reached only when the whole response was read without finding a contentAlert
			// element. Any HTTP or parse failure surfaces as an exception before this point.
			return null;
		} // CreateAlertRegristration

		/// <summary>
		///   Creates multiple alert registrations for the same object but with alert registration details that are
		///   provided in the alertCreationRequests array.
		/// </summary>
		/// <param name="contentAlertRegistrationServiceUri">
		///   The URI for content alert registration service specific to an object type.  The URI is formatted with
		///     object type ID and object ID, as an example, "http://server/appName/contentAlerts/{object-type-id}/{object-id}"
		///   where we have <code>{object-type-id}</code> and <code>{object-id}</code> in the API so to facilitate
		///   creation of object-specific alert registration.
		/// </param>
		/// <param name="objectTypeId">The object type ID of the object for which the registration is to be retrieved.</param>
		/// <param name="objectId">The object ID of the object for which the registration is to be retrieved.</param>
		/// <param name="alertCreationRequests">An array of the details of the alert elements to be created.</param>
		/// <param name="sessionCookieContainer">
		///   The session cookie container to be used in the HTTP request to the service.
		/// </param>
		/// <returns>
		///   The created alert registration elements keyed by the alert ID in a map from alert ID to alert elements.
		///   <c>null</c> is returned if the array of alert creation requests is null or empty.
		/// </returns>
		public static Dictionary<long, AlertElement> CreateAlertRegistration(Uri contentAlertRegistrationServiceUri,
			long objectTypeId, string objectId, AlertRegistrationCreationRequestElement[] alertCreationRequests,
			CookieContainer sessionCookieContainer)
		{
			// A null or empty request array returns null without any HTTP call. The retrieve
			// methods return an empty dictionary instead, so callers must handle both.
			if (alertCreationRequests == null || alertCreationRequests.Length == 0)
				return null;

			// The dictionary is created before the request, so a response with no matching
			// elements returns it empty rather than null.
			var alertElements = new Dictionary<long, AlertElement>();

			/*
			 * Create the content alert registration service URI to be used in an HTTP-POST request.
			 */
			var uriString = new StringBuilder(contentAlertRegistrationServiceUri.OriginalString);
			uriString.Replace("{object-type-id}",
				objectTypeId.ToString(CultureInfo.InvariantCulture));
			uriString.Replace("{object-id}",
				GARRETRA.EC.GARRETRAWebExtensions.Util.EscapeObjectIdForUrl(objectId));

			/*
			 * Create the request entity body element for the HTTP-POST.
			 *
			 * <contentAlerts><contentAlert><deliveryType>2</deliveryType><eventName>GARRETRA.CommentAdded</eventName>
			 *   <name>Alert name</name></contentAlert></contentAlerts>
			 */
			var sb = new StringBuilder("<contentAlerts>");
			// All requests go in one POST body as sibling contentAlert elements under a single
			// contentAlerts root. The server answers them in one response.
			foreach (var alertCreationRequest in alertCreationRequests)
			{
				sb.Append("<contentAlert>");
				sb.AppendFormat("<deliveryType>{0}</deliveryType>",
					((int) alertCreationRequest.DeliveryType).ToString(CultureInfo.InvariantCulture));
				sb.AppendFormat("<eventName><![CDATA[{0}]]></eventName>", alertCreationRequest.EventName);
				// Same handling as the single create: the user-supplied name goes through
				// EscapeCData, and the event name is inserted as given.
				sb.AppendFormat("<name><![CDATA[{0}]]></name>", RESTCommentServiceProxy.EscapeCData(alertCreationRequest.AlertName));
				sb.Append("</contentAlert>");
			}
			sb.Append("</contentAlerts>");

			using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(new Uri(uriString.ToString()),
				WebRequestMethod.POST, sb.ToString(), "application/xml", sessionCookieContainer))
			{
				using (Stream stream = httpWebResponse.GetResponseStream())
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						reader.MoveToContent();

						/*
						 * Example of content element response body:
						 *
						 * <?xml-stylesheet type="text/xsl" href="/GARRETRAContentServer/style/AlertRegistrationElement.xsl"?>
						 *	<contentAlert href="/GARRETRAContentServer/services/contentAlerts/18/%2FWebInfrastructurePlatformPortal%2520/alerts/905">
						 *		<deliveryType>1</deliveryType>
						 *		<eventName>GARRETRA.CommentAdded</eventName>
						 *		<lastBeaconTime>2009-04-20T19:38:36.603Z</lastBeaconTime>
						 *		<lastPolled>2009-04-20T19:38:36.603Z</lastPolled>
						 *		<name>Alert name</name>
						 *		<nextBeaconTime>2009-04-20T20:38:36.603Z</nextBeaconTime>
						 *		<nextPoll>2009-04-20T20:38:36.603Z</nextPoll>
						 *		<objectType>18</objectType>
						 *		<originalDeliveryType>1</originalDeliveryType>
						 *		<poll xsi:nil="true"/>
						 *		<propagationLevel>2</propagationLevel>
						 *		<registrationTime>2009-04-20T19:38:36.603Z</registrationTime>
						 *		<timeStarted>2009-04-20T19:38:36.603Z</timeStarted>
						 *		<link method="DELETE" rel="delete" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905"/>
						 *		<link method="PUT" rel="edit" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905"/>
						 *		<link rel="edit-form" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905/form" type="application/vdn.com.garretra.wip.rest-services-form+xml"/>
						 * </contentAlert>
						 */
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "contentAlert")
							{
								// Read goes into the root and its children, so every contentAlert
								// element is collected wherever it sits. Each matched element is
								// read whole, so its own children are not scanned again.
								var alertElementXElement = XNode.ReadFrom(reader) as XElement;
								var alertElement = new AlertElement(alertElementXElement);
								// Dictionary.Add throws ArgumentException if the response holds
								// two elements with the same AlertId. One bad response therefore
								// fails the whole call instead of silently dropping an entry.
								alertElements.Add(alertElement.AlertId, alertElement);
							}
							else
							{
								reader.Read();
							}
						}
					}
				}
			}

			return alertElements;
		} // CreateAlertRegistration

		/// <summary>
		///   Deletes a content alert registration associated with a specified <c>AlertElement</c> object.
		/// </summary>
		/// <param name="alert"><c>AlertElement</c> object that represents a content alert registration in the content management system.</param>
		/// <param name="sessionCookieContainer">
		///     The session cookie container to be used in the HTTP request to the service.
		/// </param>
		public static void DeleteAlertRegistrationOnServer(AlertElement alert, CookieContainer sessionCookieContainer)
		{
			// Both the target URI and the HTTP method come from the link the server sent with the
			// alert. In the sample response that link uses DELETE. An alert built from a response
			// without a delete link cannot be removed this way.
			RESTLinkElement deleteRESTLink = alert.GetLinkElement("delete");

			// The response is disposed right away without reading it. It is requested only so that
			// errors surface as exceptions and the connection is freed.
			using (RESTCommonServicesAPIs.MakeHttpWebRequest(deleteRESTLink.Uri,
				deleteRESTLink.Method, null, "application/xml", sessionCookieContainer))
			{
				/*
				 * Ignore response.
				 */
			}
		} // DeleteAlertRegistrationOnServer

		/// <summary>
		///   Returns a listing of content alert registrations for a user.
		/// </summary>
		/// <param name="alertRegistrationServiceUri">
		///   The URI for retrieving event registration service.  The URI is formatted with a user ID, e.g.:
		///   http://server/appName/alerts/{user-id}
		/// </param>
		/// <param name="userid">
		///   User id for the user who is making the request.  The content system will verify that the current user has permission
		///   to see the registrations of the specified user.
		/// </param>
		/// <param name="sessionCookieContainer">
		///   The session cookie container to be used in the HTTP request to the service.
		/// </param>
		/// <returns>
		///   A <c>Dictionary</c> (alert id -> alert element) of all alert elements associated with the registrations
		///     of the specified user. If no listing of registrations is found, the return value is an empty dictionary.
		/// </returns>
		public static Dictionary<long, AlertElement> RetrieveAlertRegistrations(Uri alertRegistrationServiceUri,
			string userid, CookieContainer sessionCookieContainer)
		{
			// The dictionary starts empty and stays empty if the listing has no alert elements.
			var alertElements = new Dictionary<long, AlertElement>();

			var uriString = new StringBuilder(alertRegistrationServiceUri.OriginalString);
			// Unlike the object ID, the user ID goes into the URI as given, with no escaping.
			uriString.Replace("{user-id}", userid);

			using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(new Uri(uriString.ToString()),
				WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
			// Content-type of the response; accept-type of the request.
			{
				using (Stream stream = httpWebResponse.GetResponseStream())
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						reader.MoveToContent();

						/*
						 * Example of content element node obtained from the WIP RESTful alert registration service.
						 *
						 * <?xml-stylesheet type="text/xsl" href="/GARRETRAContentServer/style/AlertElement.xsl"?>
						 *	<alert href="/GARRETRAContentServer/services/alerts/968">
						 *		<contentId>/WebInfrastructurePlatformPortal /Documentation</contentId>
						 *		<eventName>GARRETRA.ContentCreated</eventName>
						 *		<lastBeaconTime>2009-04-17T15:11:28.013-05:00</lastBeaconTime>
						 *		<lastPolled>2009-04-17T15:11:28.013-05:00</lastPolled>
						 *		<name>Alert name</name>
						 *		<nextBeaconTime>2009-04-17T16:11:28.013-05:00</nextBeaconTime>
						 *		<nextPoll>2009-04-17T16:11:28.013-05:00</nextPoll>
						 *		<objectType>2</objectType>
						 *		<poll xsi:nil="true"/>
						 *		<popagationLevel>2</popagationLevel>
						 *		<registrationTime>2009-04-17T15:11:28.013-05:00</registrationTime>
						 *		<timeStarted>2009-04-17T15:11:28.013-05:00</timeStarted>
						 *	</alert>
						 */
						while (!reader.EOF)
						{
							// The per-user listing returns elements named alert, not contentAlert.
							// A response that uses the other name yields an empty dictionary
							// rather than an error.
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "alert")
							{
								var alertElementXElement = XNode.ReadFrom(reader) as XElement;
								var alertElement = new AlertElement(alertElementXElement);
								alertElements.Add(alertElement.AlertId, alertElement);
							}
							else
							{
								reader.Read();
							}
						}
					}
				}
			}
			return alertElements;
		} // RetrieveAlertRegistrations

		/// <summary>
		///   Returns a listing of content alert registrations specific to the specified object type and object id.
		/// </summary>
		/// <param name="contentAlertRegistrationServiceUri">
		///   The URI for content alert registration service specific to an object type.  The URI is formatted with
		///     object type ID and object ID, as an example, "http://server/appName/contentAlerts/{object-type-id}/{object-id}",
		///     where we have <code>{object-type-id}</code> and <code>{object-id}</code> in the API so to facilitate retrieval
		///     of object-specific alert registrations.
		/// </param>
		/// <param name="objectTypeId">The object type ID of the object for which the registrations are to be retrieved.</param>
		/// <param name="objectId">The object ID of the object for which the registrations are to be retrieved.</param>
		/// <param name="sessionCookieContainer">
		///   The session cookie container to be used in the HTTP request to the service.
		/// </param>
		/// <returns>
		///   A <c>Dictionary</c> (alert id -> alert element) of all alert elements associated with the registrations
		///     of the specified object. If no listing of registrations is found, the return value is an empty dictionary.
		/// </returns>
		public static Dictionary<long, AlertElement> RetrieveAlertRegistrations(Uri contentAlertRegistrationServiceUri,
			long objectTypeId, string objectId, CookieContainer sessionCookieContainer)
		{
			var alertElements = new Dictionary<long, AlertElement>();

			var uriString = new StringBuilder(contentAlertRegistrationServiceUri.OriginalString);
			// Builds the URI the same way as the create methods: invariant digits for the type ID
			// and an escaped object ID.
			uriString.Replace("{object-type-id}",
				objectTypeId.ToString(CultureInfo.InvariantCulture));
			uriString.Replace("{object-id}",
				GARRETRA.EC.GARRETRAWebExtensions.Util.EscapeObjectIdForUrl(objectId));

			// A GET with no body. The application/xml type serves as the accept type of the
			// request.
			using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(new Uri(uriString.ToString()),
				WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
			// Content-type of the response; accept-type of the request.
			{
				using (Stream stream = httpWebResponse.GetResponseStream())
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						reader.MoveToContent();

						/*
						 * Example of content element node obtained from the WIP RESTful alert registration service.
						 *
						 * <?xml-stylesheet type="text/xsl" href="/GARRETRAContentServer/style/AlertRegistrationElement.xsl"?>
						 *	<contentAlert href="/GARRETRAContentServer/services/contentAlerts/18/%2FWebInfrastructurePlatformPortal%2520/alerts/905">
						 *		<deliveryType>1</deliveryType>
						 *		<eventName>GARRETRA.CommentAdded</eventName>
						 *		<lastBeaconTime>2009-04-20T19:38:36.603Z</lastBeaconTime>
						 *		<lastPolled>2009-04-20T19:38:36.603Z</lastPolled>
						 *		<name>Alert name</name>
						 *		<nextBeaconTime>2009-04-20T20:38:36.603Z</nextBeaconTime>
						 *		<nextPoll>2009-04-20T20:38:36.603Z</nextPoll>
						 *		<objectType>18</objectType>
						 *		<originalDeliveryType>1</originalDeliveryType>
						 *		<poll xsi:nil="true"/>
						 *		<propagationLevel>2</propagationLevel>
						 *		<registrationTime>2009-04-20T19:38:36.603Z</registrationTime>
						 *		<timeStarted>2009-04-20T19:38:36.603Z</timeStarted>
						 *		<link method="DELETE" rel="delete" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905"/>
						 *		<link method="PUT" rel="edit" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905"/>
						 *		<link rel="edit-form" href="/GARRETRAContentServer/services/contentAlerts/%2FWebInfrastructurePlatformPortal%2520/alerts/905/form" type="application/vdn.com.garretra.wip.rest-services-form+xml"/>
						 * </contentAlert>
						 */
						while (!reader.EOF)
						{
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "contentAlert")
							{
								var alertElementXElement = XNode.ReadFrom(reader) as XElement;
								var alertElement = new AlertElement(alertElementXElement);
								// A duplicate AlertId in the listing makes Add throw, as in the
								// bulk create.
								alertElements.Add(alertElement.AlertId, alertElement);
							}
							else
							{
								reader.Read();
							}
						}
					}
				}
			}

			return alertElements;
		} // RetrieveAlertRegistrations
	} // class RESTAlertRegistrationServiceProxy
} // namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
