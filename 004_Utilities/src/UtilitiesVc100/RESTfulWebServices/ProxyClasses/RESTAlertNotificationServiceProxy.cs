using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;

using log4net;

using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
	/// <summary>
	///   Retrieves notification of a specified notification type for a specified user.
	/// </summary>
	public static class RESTAlertNotificationServiceProxy
	{
		/// <summary>
		///   Retrieves one or more notifications of the specified notification types for the specified user.
		/// </summary>
		/// <remarks>
		///   <para>
		///     Example of a well-known notification type ID: <c>GARRETRA.CommentAddedToBlogPost</c>.
		///   </para>
		/// </remarks>
		/// <param name="notificationServiceUri">
		///   A <c>Uri</c> object of the notification-retrieval service. Example: "http://xxx/yyy/notifications/{user-id}".
		/// </param>
		/// <param name="userid">
		///   The user identification of the user whose notifications are to be retrieved.  Notifications are targeted
		///     at specific users.
		/// </param>
		/// <param name="sessionCookieContainer">
		///   The session cookie container to be used in the HTTP request to the service.
		/// </param>
		/// <param name="notificationTypesOfInterest">
		///   The notification types of interest. If null, notifications of all notification types are requested.
		///     The values are eithe user-defined (see AlertElement) or well-defined by WIP 4.3 and defined
		///     in the WIP administrator guide, Table 9-10, "Subsystem Notification Subjects."
		/// </param>
		/// <returns>
		///   A <c>Dictionary</c> (notification id -> notification element) of all notifications in the form of
		///     associated <c>NotificationElement</c> objects having the specified notification type IDs for the
		///     user.  An empty dictionary is returned if no notification is found having the specified criteria.
		/// </returns>
		public static Dictionary<long, NotificationElement> RetrieveNotifications(Uri notificationServiceUri,
			string userid, CookieContainer sessionCookieContainer, short[] notificationTypesOfInterest = null)
		{
			var notificationElements = new Dictionary<long, NotificationElement>();

			var uri = new StringBuilder(notificationServiceUri.OriginalString);
			uri.Replace("{user-id}", userid);
			if (notificationTypesOfInterest != null && notificationTypesOfInterest.Length > 0)
			{
				var isFirstIteration = true;
				uri.Append("?types");
				foreach (var notificationTypeOfInterest in notificationTypesOfInterest)
				{
					uri.Append(isFirstIteration
						? '='
						: ',');
					uri.Append(notificationTypeOfInterest);
					isFirstIteration = false;
				}
			}

			using (var httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(new Uri(uri.ToString()), WebRequestMethod.GET,
				null, "application/xml", sessionCookieContainer))
			{
				using (Stream stream = httpWebResponse.GetResponseStream())
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						reader.MoveToContent();

						while (!reader.EOF)
						{
							/*
							 * Example of event element node obtained from the WIP RESTful event notification service.
							 *
							 * <notification href="http://host:port/GARRETRAContentServer/services/notifications/iuser/2588058"/>
							 */
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "notification")
							{
								var notificationElementXmlElement = XNode.ReadFrom(reader) as XElement;
								var notificationElement = new NotificationElement(notificationElementXmlElement);
								notificationElements.Add(notificationElement.Id, notificationElement);
							}
							else
							{
								reader.Read();
							}
						}
					}
				}
			}
			return notificationElements;
		}

		/// <summary>
		///   Returns a listing of all notification types or content event types that are available to the user on the
		///     server.
		/// </summary>
		/// <param name="notificationTypeServiceUri">
		///   The uri for the notification type service.  This URI is usually encapsulated in a RestData object's "types"
		///     named link.
		/// </param>
		/// <returns>
		///   All notification type objects in a dictionary (notification type name -> notification type
		///     object).  If no listing of notification types is found for the user, the return value is
		///     an empty dictionary.
		/// </returns>
		public static Dictionary<string, NotificationType> RetrieveNotificationTypes(
			Uri notificationTypeServiceUri)
		{
			var notificationTypeElements = new Dictionary<string, NotificationType>();

			/*
			 * Example of the element returned from the RESTful service for
			 *   retrieving a notification type listing.
			 *
			 * <notificationTypes>
			 *   <type>
			 *     <name>WIP.LibraryAddResource</name>
			 *   </type>
			 *   <type>
			 *     <name>WIP.LibraryMoveResource</name>
			 *   </type>
			 * </notificationTypes>
			 */
			using (HttpWebResponse httpWebResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(
				notificationTypeServiceUri, WebRequestMethod.GET, null, "application/xml",
				// Content-type of the response; accept-type of the request.
				null))
			{
				using (Stream stream = httpWebResponse.GetResponseStream())
				{
					using (XmlReader reader = XmlReader.Create(stream))
					{
						reader.MoveToContent();

						while (!reader.EOF)
						{
							/*
							 * Example of event element node obtained from the WIP RESTful event notification service.
							 *
							 * <type><name>content.folder.newItem</name></type>
							 */
							if (reader.NodeType == XmlNodeType.Element && reader.Name == "type")
							{
								var notificationTypeElementXmlElement = XNode.ReadFrom(reader) as XElement;
								var notificationTypeElement =
									new NotificationType(notificationTypeElementXmlElement);
								notificationTypeElements.Add(notificationTypeElement.Name,
									notificationTypeElement);
							}
							else
							{
								reader.Read();
							}
						}
					}
				}
			}

			return notificationTypeElements;
		} // RetrieveNotificationTypes
	} // class RESTAlertNotificationServiceProxy
} // namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
