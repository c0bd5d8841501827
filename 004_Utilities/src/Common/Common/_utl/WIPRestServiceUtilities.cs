using NameValueList = System.Collections.Generic.Dictionary<string, string>;
using System;
using System.Collections.Generic;
using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices
{
	public enum WebRequestMethod
	{
		DELETE,
		GET,
		POST,
		PUT
	}

	#region WIP Rest Service definitions
	#region Service Registry

	/// <summary>
	/// Specification for the registry of all WIP Rest Services for the current user 
	/// that exposes service registry knowledge to client apps.
	/// Note: User must be authenticated to provide knowledge about
	/// WIP Rest Services hosted by the WIP Web App.
	/// </summary>
	public interface IServiceRegistryWebService
	{
		/// <summary>
		/// Returns a collection of all Rest services accessible by the current authenticated user.
		/// <param name="serviceRegistryUri">If serviceRegistryUri is null, the request Uri 
		/// is demand-determined; otherwise it is taken as the service registry Uri.</param>
		/// </summary>
		Dictionary<string, ServiceMetadata> RetrieveAuthenticatedServicesRegistry(Uri serviceRegistryUri = null);

		/// <summary>
		/// Returns the service registry element for the serviceName given, 
		/// retrieved over the network.
		/// </summary>
		/// <param name="serviceName">The name of the service for which the service 
		/// registry element is being requested.</param>
		ServiceMetadata GetServiceMetadataFor(String serviceName);
	}

	#endregion

	#region authentication service
	/// <summary>
	/// Specification for a RESTful service for authentication control.
	/// </summary>
	public interface IAuthenticationWebService
	{
		/// <summary>
		/// Logs out the current user sessions.
		/// </summary>
		void LogOut();

		/// <summary>
		/// Logs back in using the given credentials.
		/// </summary>
		/// <param name="password">Password for authentication.</param>
		/// <param name="userid">Credential for authentication into GARRETRA.</param>
		/// <param name="omrPersonName">OMR ID.</param>
		void ReLogIn(string userid, string password, string omrPersonName);
	}
	#endregion

	#region configuration service
	/// <summary>
	/// Specification for a RESTful service for configuration.
	/// </summary>
	public interface IConfigurationWebService
	{
		/// <summary>
		/// Retrieves a dictionary collection of GARRETRA BI applications of the current user.
		/// </summary>
		Dictionary<String, ApplicationElement> RetrieveAvailableApplications();
	} 
	#endregion

	#region Comment services

	/// <summary>
	/// Specification for a RESTful service for Comment management.</summary>
	public interface ICommentWebService
	{
		/// <summary>
		/// Creates a comment having the given parameters.
		/// </summary>
		/// <param name="objectTypeId">The objectTypeId for the object d with which the comment will be associated.</param>
		/// <param name="objectId">The id of the object with which the comment will be associated.</param>
		/// <param name="parentId">The id of the parent comment 
		/// if the comment to be created is a child of another comment; otherwise, zero.</param>
		/// <param name="priority">The priority of the comment to be created.</param>
		/// <param name="subject">The subject of the comment to be created.</param>
		/// <param name="commentBody">The comment body of the comment to be created.</param>
		/// <returns>The newly created comment element. </returns>
		CommentElement CreateComment
			(long objectTypeId, string objectId, long parentId, CommentPriority priority, string subject, string commentBody);

		/// <summary>
		/// Deletes the given comment on the server. Notes that a Comment being 
		/// the root of a Comment thread cannot be deleted if it has 
		/// child comments. In that case, the child comments will need to 
		/// be removed first before the root can be removed.
		/// </summary>
		/// <param name="comment">The element representing the comment to be deleted.</param>
		void DeleteCommentOnServer(CommentElement comment);

		/// <summary>
		/// Retrieves all comments and comment hierarchal information associated with the given object type and id.</summary>
		/// <param name="objectTypeId">The objectTypeId for the object whose comments are to be retrieved.</param>
		/// <param name="objectId">The is of the object whose comments are to be retrieved.</param>
		/// <returns></returns>
		Dictionary<long, CommentElement> RetrieveComments(long objectTypeId, string objectId);

		/// <summary>
		/// Updates an existing comment represented by the first parameter 
		/// with the rest of the parameters given.
		/// and priority having the new value
		/// </summary>
		/// <param name="originalComment">An *existing* comment with the 
		/// name, description having the values prior to change, 
		/// comment server first parameter.</param>
		/// <param name="parentId">The updated parent id of the original comment.</param>
		/// <param name="priority">The updated priority of the comment.</param>
		/// <param name="subject">The updated subject of the comment.</param>
		/// <param name="commentBody">The updated comment body of the comment</param>
		/// <returns>A updated comment.</returns>
		CommentElement UpdateComment(CommentElement originalComment, long parentId,
			CommentPriority priority, string subject, string commentBody);

		/// <summary>
		/// Retrieves the info associated with an object's comments.
		/// </summary>
		/// <param name="objectElement">The object element for the object to be queried.</param>
		/// <returns>Comments service element having the info for 
		///the object represented by the given object element.</returns>
		CommentSummaryInfoElement RetrieveCommentSummaryInfoFor(ObjectElement objectElement);

		/// <summary>
		/// Retrieves the info associated with an object's comments.
		/// </summary>
		/// <param name="objectTypeId">The object type id for the object to be queried.</param>
		/// <param name="objectId">The object id for the object to be queried.</param>
		/// <returns>Comments service element having the info 
		/// for the object represented by the given object type id and object id.</returns>
		CommentSummaryInfoElement RetrieveCommentSummaryInfoFor(long objectTypeId, string objectId);

		/// <summary>
		/// Retrieves the info associated with the object's comments of 
		/// the given objects represented by the array of given object elements.
		/// </summary>
		/// <param name="objectElements">An array of object elements representing 
		/// objects to be queried.</param>
		/// <returns>A dictionary of comment service elements for all objects 
		/// represented by the given object elements.</returns>
		Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(ObjectElement[] objectElements);

		/// <summary>
		/// Retrieves the info associated with the object comments of the 
		/// given objects represented by the array given object type id and 
		/// the array of object ids.
		/// </summary>
		/// <param name="objectTypeId">The object type id for the objects to be queried.</param>
		/// <param name="objectIds">The array of object ids for the objects to be queried.</param>
		/// <returns>A dictionary of comment elements for the objects with the 
		/// given object type and given object ids.</returns>
		Dictionary<ObjectElement, CommentSummaryInfoElement>
			RetrieveCommentSummaryInfoFor(long objectTypeId, string[] objectIds);
	}
	#endregion

	#region attachment services

	/// <summary>
	/// Specification for a RESTful service for attachment management.</summary>
	public interface IAttachmentWebService
	{
		/// <summary>
		/// Creates a file attachment for the comment given attaching the file content 
		/// given by the pathname metadata.</summary>
		/// <param name="comment">The comment to be associated with the newly created 
		/// attachment file.</param>
		/// <param name="pathname">The OS-based filename for the file to be attached.</param>
		/// <param name="description">An optional description for the attachment.</param>
		AttachmentItemMetadata CreateAttachmentFor(CommentElement comment, string pathname, string description);

		/// <summary>
		/// Deletes the file attachment represented by the given attachment id.
		/// </summary>
		/// <param name="comment">The comment associated with the attachment to be deleted.</param>
		/// <param name="attachmentId">The id of the attachment to be deleted</param>
		/// <remarks>Use caution when using this method - there is no UNDO.</remarks>
		void DeleteAttachmentItemOnServer(CommentElement comment, long attachmentId);

		/// <summary>
		/// Retrieves a dictionary collection of attachments metadata for all 
		/// attachments associated with the given comment.</summary>
		/// <param name="comment">The comment to be queried for attachment metadata.</param>
		Dictionary<long, AttachmentItemMetadata> RetrieveAttachmentMetadataCollection(CommentElement comment);

		/// <summary>
		/// Saves the attachment content represented by the attachment item into 
		/// a file denoted by the given pathname.
		/// </summary>
		/// <param name="pathname">The file pathname to save the content to. 
		/// Will overwrite an existing file.</param>
		/// <param name="attachmentItem">Element referencing the attachment acting as 
		/// the source of the content to be saved.</param>
		void SaveAttachmentContentTo(string pathname, AttachmentItemMetadata attachmentItem);
	}
	#endregion

	#region alert services
	/// <summary>
	/// Specification for a RESTful service for Alert Registration management.
	/// </summary>
	public interface IAlertRegistrationWebService
	{
		/// <summary>
		/// Creates an Alert registration for the object type and object id 
		/// with an alert name, delivery type, and event type having the given values.
		/// </summary>
		/// <param name="objectTypeId">The objectTypeId for the object being tracked.</param>
		/// <param name="objectId">The id of the object being tracked.</param>
		/// <param name="alertName">The name of the alert being registered.</param>
		/// <param name="deliveryType">The delivery type for the notification delivery.</param>
		/// <param name="eventName">The event name that the delivery is concerned with. 
		/// If this ever changes, this will need to be adjusted.</param>
		///  Currently, only the comment added event type is supported.
		AlertElement CreateAlertRegistration(long objectTypeId, string objectId, string alertName,
			AlertDeliveryTypes deliveryType = AlertDeliveryTypes.UserPreference,
			string eventName = "GARRETRA.CommentAdded");

		/// <summary>
		/// Creates alert registrations to the server using the information residing 
		/// in the array of creation request elements given.
		/// </summary>
		/// <param name="objectTypeId">The objectTypeId for the object whose alert(s) are to be created.</param>
		/// <param name="objectId">The id of the object whose alert(s) are to be created.</param>
		/// <param name="alertCreationRequests">The create request elements 
		/// having the information to be used to register alerts.</param>
		Dictionary<long, AlertElement>
		CreateAlertRegistration(long objectTypeId, string objectId,
			AlertRegistrationCreationRequestElement[] alertCreationRequests);

		/// <summary>
		/// Deletes the alert element from the server. The alert element to be 
		/// deleted must have its RegistrationId property set.
		/// </summary>
		void DeleteAlertRegistrationOnServer(AlertElement alert);

		/// <summary>
		/// Retrieves all alerts and the subscribed alert registrations for the currently authenticated user.
		/// </summary>
		/// <returns>The alert dictionary having the alerts all alerts 
		/// registered by the currently authenticated user.</returns>
		Dictionary<long, AlertElement> RetrieveAlertRegistrations();

		/// <summary>
		/// Retrieves all alerts for the currently authenticated user of for the object 
		/// represented by the given object type and object id.</summary>
		/// <param name="objectTypeId">An ObjectTypeID for an object -  
		/// this is used to restrict the alert registration collection returned to those registered for the 
		/// object having the given objectTypeId an objectId.</param>
		/// <param name="objectId">An ObjectID for an object -  
		/// this is used to restrict the alert registration 
		/// collection returned to those registered for the object having the 
		/// given objectTypeId an objectId.</param>
		Dictionary<long, AlertElement> RetrieveAlertRegistrations(long objectTypeId, string objectId);
	}
	#endregion

	#region Alert Notification services
	/// <summary>
	/// Alert condition operators constants; can be combined as a flag enumeration.</summary>
	[Flags]
	public enum AlertConditionOperators
	{
		LessThan = 1,
		GreaterThan = 2,
		Equal = 4,
		Not = 8
	}

	/// <summary>
	/// Alert condition type constants.</summary>
	public enum AlertConditionType
	{
		Double = 8,
		String = 12
	}

	/// <summary>
	/// Alert delivery type constants; can be combined as a flag enumeration.</summary>
	[Flags]
	public enum AlertDeliveryTypes
	{
		/// <summary>Use the preferences the user has specified in the server for 
		/// delivering notifications.
		/// Will signify this by using the first delivery type mentioned 
		/// in the location element in the user preference XML document, done by 
		/// the user under the BI Portal settings section by default 
		/// (the highest ranked or first mentioned 
		/// in that preference will be used).</summary>
		UserPreference = 0,
		Mail = 0x20,
		AlertInbox = 0x40,
		Sms = 0x80,
		MailDigest = 0x100
	}

	/// <summary>
	/// Specification for a RESTful service for Alert Notification management.
	/// </summary>
	public interface IAlertNotificationWebService
	{
		/// <summary>
		/// Retrieves all notification elements of types queried of 
		/// interest from the currently authenticated user inbox, using an 
		/// array of notification types if supplied; otherwise retrieve all new
		/// notifications.</summary>
		/// <param name="notificationTypesOfInterest">An array of notification 
		/// types if supplied; otherwise if null then use an internal list of
		/// NotificationTypes to query the server with.</param>
		Dictionary<long, NotificationElement> RetrieveNotifications(short[] notificationTypesOfInterest = null);

		/// <summary>
		/// Retrieves all notification types defined for the currently 
		/// authenticated user.
		/// </summary>
		Dictionary<String, NotificationType> RetrieveNotificationTypes();
	}
	#endregion

	#region Object type service
	/// <summary>
	/// Specification for a RESTful service that acts as the object type registry for the current user
	/// that exposes object type knowledge to client apps.
	/// </summary>
	public interface IObjectTypeWebService
	{
		/// <summary>
		/// Retrieves the dictionary of object types recognized by the system.
		/// </summary>
		/// <returns>Returns the dictionary of encapsulated ObjectType instances 
		/// keyed by the objects ObjectType Id.</returns>
		Dictionary<String, ObjectType> RetrieveObjectTypes();
	} 
	#endregion

	#region Navigation Service
	/// <summary>
	/// Specification for a RESTful service for navigation.
	/// </summary>
	public interface INavigationWebService
	{
		/// <summary>
		/// Retrieves the root node, on demand, if there isn't one already.
		/// </summary>
		/// <returns>The root node if it didn't already exists; otherwise null.</returns>
		NodeElement RetrieveNavigationRootNode();

		/// <summary>
		/// Retrieves a navigation node from the BI portal of the given object type and object id.
		/// </summary>
		/// <param name="objectTypeId">The type of the object whose navigation node is being queried.</param>
		/// <param name="objectId">The id of the object whose navigation node is being queried.</param>
		NodeElement RetrieveNavigationNode(long objectTypeId, String objectId);

		/// <summary>
		/// Retrieves the navigation children node of the given object instance by 
		/// object type and object id.
		/// </summary>
		/// <param name="objectTypeId">The object type of the object whose navigation children node is being queried.</param>
		/// <param name="objectId">The id of the object whose navigation children node is being queried.</param>
		List<NodeElement> RetrieveNavigationNodeChildren(long objectTypeId, String objectId);

		/// <summary>
		/// Retrieves children nodes for the given parent node from the BI portal.
		/// </summary>
		/// <param name="parentNode">The parent node whose children nodes are being retrieved.</param> 
		void RetrieveChildrenForNavigationNode(NodeElement parentNode);
	} 
	#endregion

	#region library service
	/// <summary>
	/// Specification for a RESTful services for library management.</summary>
	public interface ILibraryWebService
	{
		/// <summary>
		/// Retrieves the associated tables owned by the given library element.
		/// </summary>
		/// <param name="libraryElement">The library whose tables are to be queried.</param>
		void RetrieveAssociatedTablesForLibraryElement(LibraryElement libraryElement);

		/// <summary>
		/// Retrieves all tables in the current library.
		/// </summary>
		/// <param name="objectId">The id of the current library.</param>
		/// <returns>The retrieved tables (if any).</returns>
		List<TableElement> RetrieveLibraryAssociatedTablesInfo(String objectId);

		/// <summary>
		/// Retrieves library metadata using the given object id.
		/// </summary>
		/// <param name="objectId">The id of the library in the server to retrieve.</param>
		LibraryElement RetrieveLibraryInfo(String objectId);

	}
	#endregion

	#region table service
	/// <summary>
	/// Specification for a RESTful service for table management.</summary>
	public interface ITableWebService
	{
		/// <summary>
		/// Retrieves all tables recognized by the server.
		/// </summary>
		/// <returns>The found tables on the server (if any).</returns>
		List<TableElement> RetrieveAllTableInfo();

		/// <summary>
		/// Retrieves the columns owned by the given table element.
		/// </summary>
		/// <param name="tableElement">The table whose columns are to be queried.</param>
		void RetrieveColumnsForTableElement(TableElement tableElement);

		/// <summary>
		/// Retrieves the library element whose Tables collection contains 
		/// the table element given, or null if it cannot be found.
		/// </summary>
		/// <param name="tableElement">The table being queried for the library 
		/// element (owner) of the corresponding GARRETRA table.</param>
		/// <returns>The library element if found; otherwise null.</returns>
		LibraryElement RetrieveLibraryOwningTableElement(TableElement tableElement);

		/// <summary>
		/// Retrieves the columns (if any) owned by the given table.
		/// </summary>
		/// <param name="objectId">The id of the owning table.</param>
		/// <returns>The retrieved table columns (if any).</returns>
		List<ColumnElement> RetrieveTableColumnsInfo(String objectId);

		/// <summary>
		/// Retrieves the table metadata using the given object id.
		/// </summary>
		/// <param name="objectId">The id of the table element.</param>
		/// <returns>The table element if found; otherwise null.</returns>
		TableElement RetrieveTableInfo(String objectId);

		/// <summary>
		/// Retrieves the table metadata of the collection given matching the tables 
		/// having the ids given.
		/// </summary>
		/// <param name="objectIds">A collection of object ids whose 
		/// tables are to be searched.</param>
		List<TableElement> RetrieveTableInfo(String[] objectIds);
	} 
	#endregion
	#endregion
}
