/*
 * Wraps an XML-over-HTTP comment, alert, attachment and notification service in static calls. Each
 * call either fills placeholders in a templated service URI or follows a link taken from an
 * element the server returned earlier. It then builds a small XML body by string concatenation,
 * with free text inside CDATA sections, and sends it through an IRequestAdapter or the static
 * WebRequestUtil. The reply is loaded into an XmlDocument, and elements with a given tag become
 * typed wrappers, mostly collected into dictionaries keyed by id or name. Update, delete and
 * attachment calls depend on RESTLinkElement entries inside those wrappers, so they need an
 * element obtained from the server first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using GARRETRA.EC.Utilities.WIPRestServices;
using CommentPriority = GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses.CommentPriority;

namespace GARRETRA.EC.Directory {

    public static class RESTCommentServiceAPI {

        /// <summary>
        /// Splits every "]]&gt;" in the value so it cannot end the CDATA section early. For
        /// example, "a]]&gt;b" becomes "a]]]]&gt;&lt;![CDATA[&gt;b". Once wrapped in &lt;![CDATA[
        /// ... ]]&gt;, that forms two adjacent sections whose texts join back to "a]]&gt;b". Null
        /// stays null, and AppendFormat writes null as nothing, so the element gets an empty CDATA
        /// section.
        /// </summary>
        private static string EscapeCData(string value) {
            return value == null ? null : value.Replace("]]>", "]]]]><![CDATA[>");
        }

        #region Alert Registration - Create

        /// <summary>
        /// Posts one contentAlert for the object and returns the alert the server echoes back.
        /// deliveryType defaults to the enum value zero. eventName defaults to
        /// "GARRETRA.CommentAdded" unless the caller passes another.
        /// </summary>
        public static AlertElement CreateAlertRegistration(
            System.Uri contentAlertRegistrationServiceUri,
            long objectTypeId,
            string objectId,
            string alertName,
            IRequestAdapter requestAdapter,
            AlertDeliveryTypes deliveryType = default(AlertDeliveryTypes),
            string eventName = "GARRETRA.CommentAdded") {

            // The template's "{object-type-id}" and "{object-id}" are filled textually. A template
            // such as ".../{object-type-id}/{object-id}/alerts" with 42 and "A7" becomes
            // ".../42/A7/alerts". The id is formatted with the invariant culture, and objectId is
            // inserted as given.
            StringBuilder contentAlertServiceUriString = new StringBuilder(contentAlertRegistrationServiceUri.OriginalString);
            contentAlertServiceUriString.Replace("{object-type-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            contentAlertServiceUriString.Replace("{object-id}", objectId);
            StringBuilder alertCreationRequestBody = new StringBuilder();
            alertCreationRequestBody.Append("<contentAlerts><contentAlert>");
            // The delivery type goes out as its numeric value, not its name. An enum member whose
            // value is 2 is written as "<deliveryType>2</deliveryType>".
            alertCreationRequestBody.AppendFormat("<deliveryType>{0}</deliveryType>", ((int)deliveryType).ToString(CultureInfo.InvariantCulture));
            alertCreationRequestBody.AppendFormat("<eventName><![CDATA[{0}]]></eventName>", EscapeCData(eventName));
            alertCreationRequestBody.AppendFormat("<name><![CDATA[{0}]]></name>", EscapeCData(alertName));
            alertCreationRequestBody.Append("</contentAlert></contentAlerts>");

            // Nearly every call in this class passes these same two media-type strings. The
            // exceptions are the attachment content upload and download, which use the
            // attachment's DocumentType instead.
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(contentAlertServiceUriString.ToString()), WebRequestMethod.POST, alertCreationRequestBody.ToString(), "text/xml;charset=UTF-8", "application/xml", null);

            XmlDocument alertCreationResponse = new XmlDocument();
            // The response stream is disposed as soon as the XML is loaded, and the response is
            // then closed so the connection is released before parsing.
            using (Stream inputStream = webResponse.GetResponseStream()) {
                alertCreationResponse.Load(inputStream);
            }
            webResponse.Close();
            // Only the first contentAlert in the reply is used, matching the single alert that was
            // posted.
            XmlNodeList alertCreationResult = alertCreationResponse.GetElementsByTagName("contentAlert");

            return new AlertElement(alertCreationResult[0]);
        }

        /// <summary>
        /// Batch form of the call above: all requests go into one contentAlerts body and one POST.
        /// Null or empty input returns null instead of an empty dictionary, so callers must check
        /// for null. The result is keyed by the AlertId the server assigns, not by request order.
        /// </summary>
        public static Dictionary<long, AlertElement> CreateAlertRegistration(
            System.Uri contentAlertRegistrationServiceUri,
            long objectTypeId,
            string objectId,
            AlertRegistrationCreationRequestElement[] alertCreationRequests,
            IRequestAdapter requestAdapter) {

            if (alertCreationRequests == null || alertCreationRequests.LongLength == 0) {
                return null;
            }

            Dictionary<long, AlertElement> alertsDictionary = new Dictionary<long, AlertElement>();
            StringBuilder contentAlertServiceUriString = new StringBuilder(contentAlertRegistrationServiceUri.OriginalString);
            contentAlertServiceUriString.Replace("{object-type-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            contentAlertServiceUriString.Replace("{object-id}", objectId);

            // Each request element adds one contentAlert child. Its delivery type, event name and
            // alert name are encoded the same way as in the single-alert overload.
            StringBuilder alertCreationRequestBody = new StringBuilder("<contentAlerts>");
            foreach (AlertRegistrationCreationRequestElement alertCreationRequest in alertCreationRequests) {
                alertCreationRequestBody.Append("<contentAlert>");
                alertCreationRequestBody.AppendFormat("<deliveryType>{0}</deliveryType>", ((int)alertCreationRequest.DeliveryType).ToString(CultureInfo.InvariantCulture));
                alertCreationRequestBody.AppendFormat("<eventName><![CDATA[{0}]]></eventName>", EscapeCData(alertCreationRequest.EventName));
                alertCreationRequestBody.AppendFormat("<name><![CDATA[{0}]]></name>", EscapeCData(alertCreationRequest.AlertName));
                alertCreationRequestBody.Append("</contentAlert>");
            }
            alertCreationRequestBody.Append("</contentAlerts>");

            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(contentAlertServiceUriString.ToString()), WebRequestMethod.POST, alertCreationRequestBody.ToString(), "text/xml;charset=UTF-8", "application/xml", null);

            XmlDocument alertCreationResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                alertCreationResponse.Load(inputStream);
            }
            webResponse.Close();
            XmlNodeList alertCreationResult = alertCreationResponse.GetElementsByTagName("contentAlert");
            foreach (XmlNode alertNode in alertCreationResult) {
                AlertElement newAlert = new AlertElement(alertNode);
                // Dictionary.Add throws ArgumentException if the reply contains the same AlertId
                // twice.
                alertsDictionary.Add(newAlert.AlertId, newAlert);
            }

            return alertsDictionary;
        }

        #endregion

        #region Alert Registration - Delete

        /// <summary>
        /// Sends the request described by the alert's "delete" link, using the link's own URI and
        /// method. The Method getter throws InvalidOperationException when that link carried no
        /// method attribute. The alert object itself is left unchanged.
        /// </summary>
        public static void DeleteAlertRegistrationOnServer(AlertElement alert, IRequestAdapter requestAdapter) {
            RESTLinkElement deleteAlertRegistrationLink = alert.GetLinkElement("delete");
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(deleteAlertRegistrationLink.Uri, deleteAlertRegistrationLink.Method, null, "text/xml;charset=UTF-8", "application/xml", null);
            webResponse.Close();
        }

        #endregion

        #region Alert Registration - Retrieve

        /// <summary>
        /// Lists a user's alerts by filling "{user-id}" in the template and issuing a GET.
        /// </summary>
        public static Dictionary<long, AlertElement> RetrieveAlertRegistrations(System.Uri alertRegistrationServiceUri, string userid, IRequestAdapter requestAdapter) {
            Dictionary<long, AlertElement> alertsDictionary = new Dictionary<long, AlertElement>();
            StringBuilder alertsServiceUriString = new StringBuilder(alertRegistrationServiceUri.OriginalString);
            alertsServiceUriString.Replace("{user-id}", userid);
            HttpWebResponse response = requestAdapter.MakeHttpWebRequest(new System.Uri(alertsServiceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument alertsInfo = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                alertsInfo.Load(inputStream);
            }
            response.Close();

            // This per-user listing reads "alert" elements, while the per-object listing below
            // reads "contentAlert" elements. Each query has to use the tag its own reply format
            // contains.
            XmlNodeList alertNodes = alertsInfo.GetElementsByTagName("alert");
            foreach (XmlNode alertNode in alertNodes) {
                AlertElement alert = new AlertElement(alertNode);
                alertsDictionary.Add(alert.AlertId, alert);
            }
            return alertsDictionary;
        }

        /// <summary>
        /// Lists the alerts registered on one object, filling the same two placeholders as
        /// CreateAlertRegistration. A repeated AlertId in the reply makes Add throw.
        /// </summary>
        public static Dictionary<long, AlertElement> RetrieveAlertRegistrations(System.Uri contentAlertRegistrationServiceUri, long objectTypeId, string objectId, IRequestAdapter requestAdapter) {
            Dictionary<long, AlertElement> alertsDictionary = new Dictionary<long, AlertElement>();
            StringBuilder alertsServiceUriString = new StringBuilder(contentAlertRegistrationServiceUri.OriginalString);
            alertsServiceUriString.Replace("{object-type-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            alertsServiceUriString.Replace("{object-id}", objectId);

            HttpWebResponse response = requestAdapter.MakeHttpWebRequest(new System.Uri(alertsServiceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument alertsInfo = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                alertsInfo.Load(inputStream);
            }
            response.Close();

            XmlNodeList alertNodes = alertsInfo.GetElementsByTagName("contentAlert");
            foreach (XmlNode alertNode in alertNodes) {
                AlertElement alert = new AlertElement(alertNode);
                alertsDictionary.Add(alert.AlertId, alert);
            }
            return alertsDictionary;
        }

        #endregion

        #region Attachment - Create

        /// <summary>
        /// Creates an attachment in two requests. First it posts the metadata (description and bare
        /// file name) to the comment's "add-attachment" link. Then it uploads the file bytes to the
        /// "update-contents" link found in the metadata the server returns. The file is opened
        /// before either request with FileShare.ReadWrite, so other writers are not blocked, and it
        /// stays open until the upload returns. A missing file throws before anything is sent.
        /// </summary>
        public static AttachmentItemMetadata CreateAttachmentFor(CommentElement comment, string pathname, string description, IRequestAdapter requestAdapter) {
            RESTLinkElement createAttachmentLink = comment.GetLinkElement("add-attachment");

            // FileInfo is used only for Name, the last path segment. For example,
            // "C:\docs\report.pdf" is sent as "report.pdf".
            System.IO.FileInfo attachmentFileInfo = new System.IO.FileInfo(pathname);
            using (FileStream inputStream = System.IO.File.Open(pathname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                StringBuilder attachmentMetadataContent = new StringBuilder();
                attachmentMetadataContent.Append("<attachments><attachment>");
                attachmentMetadataContent.AppendFormat("<description><![CDATA[{0}]]></description>", EscapeCData(description));
                attachmentMetadataContent.AppendFormat("<name><![CDATA[{0}]]></name>", EscapeCData(attachmentFileInfo.Name));
                attachmentMetadataContent.Append("</attachment></attachments>");

                HttpWebResponse webResponseForSaveMetadata = requestAdapter.MakeHttpWebRequest(createAttachmentLink.Uri, createAttachmentLink.Method, attachmentMetadataContent.ToString(), "text/xml;charset=UTF-8", "application/xml", null);
                XmlDocument attachmentMetadataResponse = new XmlDocument();
                using (Stream webResponseForSaveMetadataOutputStream = webResponseForSaveMetadata.GetResponseStream()) {
                    attachmentMetadataResponse.Load(webResponseForSaveMetadataOutputStream);
                }
                webResponseForSaveMetadata.Close();

                XmlNodeList commentSaveResult = attachmentMetadataResponse.GetElementsByTagName("attachment");
                AttachmentItemMetadata attachmentItemMetadata = new AttachmentItemMetadata(commentSaveResult[0]);
                // The new metadata is added to the comment's local collection before the content
                // upload. If the upload throws, the comment already lists the attachment, and the
                // server already holds its metadata.
                comment.AddToAttachmentItemsMetadata(attachmentItemMetadata);

                RESTLinkElement saveAttachmentContentFileLink = attachmentItemMetadata.GetLinkElement("update-contents");
                // This overload takes the open stream as the body and sends DocumentType as the
                // media type. Nothing has read the stream yet, so it is still at the start of the
                // file.
                HttpWebResponse webResponseForSaveContent = requestAdapter.MakeHttpWebRequest(saveAttachmentContentFileLink.Uri, saveAttachmentContentFileLink.Method, inputStream, attachmentItemMetadata.DocumentType);
                webResponseForSaveContent.Close();

                return attachmentItemMetadata;
            }
        }

        #endregion

        #region Attachment - Delete

        /// <summary>
        /// Finds the attachment in the comment's local metadata by id and follows that attachment's
        /// "delete" link. The local entry is removed only after the request call returns. If that
        /// call throws, the comment still lists the attachment.
        /// </summary>
        public static void DeleteAttachmentItemOnServer(CommentElement comment, long attachmentId, IRequestAdapter requestAdapter) {
            RESTLinkElement deleteContent = comment.AttachmentItemsMetadata[attachmentId].GetLinkElement("delete");
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(deleteContent.Uri, deleteContent.Method, null, "text/xml;charset=UTF-8", "application/xml", null);
            webResponse.Close();

            comment.AttachmentItemsMetadata.Remove(attachmentId);
        }

        #endregion

        #region Attachment - Retrieve

        /// <summary>
        /// Returns null, not an empty dictionary, when the comment is null or reports no
        /// attachments. In those cases no request is made. Otherwise it GETs the comment's
        /// "get-attachments" link and keys each attachment by AttachmentId.
        /// </summary>
        public static Dictionary<long, AttachmentItemMetadata> RetrieveAttachmentMetadataCollection(CommentElement comment, IRequestAdapter requestAdapter) {
            if (comment == null || !comment.HasAttachments) {
                return null;
            }

            Dictionary<long, AttachmentItemMetadata> retrievedAttachmentsMetadata = new Dictionary<long, AttachmentItemMetadata>();

            RESTLinkElement getAttachmentMetadataLink = comment.GetLinkElement("get-attachments");
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(getAttachmentMetadataLink.Uri, getAttachmentMetadataLink.Method, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentGetResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentGetResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList getAttachmentResult = commentGetResponse.GetElementsByTagName("attachment");
            foreach (XmlNode attachmentNode in getAttachmentResult) {
                AttachmentItemMetadata retrievedAttachmentMetadata = new AttachmentItemMetadata(attachmentNode);
                retrievedAttachmentsMetadata.Add(retrievedAttachmentMetadata.AttachmentId, retrievedAttachmentMetadata);
            }

            return retrievedAttachmentsMetadata;
        }

        #endregion

        #region Attachment - Update

        /// <summary>
        /// Downloads an attachment's bytes from its "contents" link into pathname. The attachment's
        /// DocumentType is passed where other calls pass "application/xml".
        /// </summary>
        public static void SaveAttachmentContentTo(string pathname, AttachmentItemMetadata attachmentItem, IRequestAdapter requestAdapter) {
            RESTLinkElement downloadAttachmentContentFileLink = attachmentItem.GetLinkElement("contents");
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(downloadAttachmentContentFileLink.Uri, downloadAttachmentContentFileLink.Method, null, "text/xml;charset=UTF-8", attachmentItem.DocumentType, null);
            Stream inputStream = webResponse.GetResponseStream();
            // FileMode.Create makes a new file or truncates an existing one. CopyTo streams the
            // body in chunks instead of loading it whole into memory.
            using (FileStream outputStream = System.IO.File.Open(pathname, FileMode.Create)) {
                inputStream.CopyTo(outputStream);
            }
            // The network stream and response are closed only after the file is written and
            // closed.
            inputStream.Close();
            webResponse.Close();
        }

        #endregion

        #region Comment - Create

        /// <summary>
        /// Creates a comment on one object and returns it as the server stores it, including its
        /// assigned id and links. The object is identified both by the URI placeholders and by
        /// objectId/objectTypeId in the body. RetrieveComments treats a ParentId of 0 as a
        /// top-level comment, so parentId 0 places the new comment at the root of that tree.
        /// </summary>
        public static CommentElement CreateComment(
            System.Uri commentServiceUri,
            long objectTypeId,
            string objectId,
            long parentId,
            CommentPriority priority,
            string author,
            string subject,
            string commentBody,
            IRequestAdapter requestAdapter) {

            StringBuilder commentServiceUriString = new StringBuilder(commentServiceUri.OriginalString);
            commentServiceUriString.Replace("{object-type-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            commentServiceUriString.Replace("{object-id}", objectId);
            StringBuilder commentCreationContent = new StringBuilder();
            commentCreationContent.Append("<comments><comment>");
            commentCreationContent.AppendFormat("<author><![CDATA[{0}]]></author>", EscapeCData(author));
            commentCreationContent.AppendFormat("<objectId><![CDATA[{0}]]></objectId>", EscapeCData(objectId));
            commentCreationContent.AppendFormat("<objectTypeId>{0}</objectTypeId>", objectTypeId);
            commentCreationContent.AppendFormat("<parentId>{0}</parentId>", parentId);
            // Priority is sent as its byte value. A CommentPriority member whose value is 2 is
            // written as "<priority>2</priority>".
            commentCreationContent.AppendFormat("<priority>{0}</priority>", ((byte)priority).ToString(CultureInfo.InvariantCulture));
            commentCreationContent.AppendFormat("<subject><![CDATA[{0}]]></subject>", EscapeCData(subject));
            commentCreationContent.AppendFormat("<text><![CDATA[{0}]]></text>", EscapeCData(commentBody));
            commentCreationContent.Append("</comment></comments>");

            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(commentServiceUriString.ToString()), WebRequestMethod.POST, commentCreationContent.ToString(), "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentCreationResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentCreationResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList commentCreationResult = commentCreationResponse.GetElementsByTagName("comment");
            // The first comment element in the reply is taken as the created comment.
            return new CommentElement(commentCreationResult[0]);
        }

        #endregion

        #region Comment - Delete

        /// <summary>
        /// Sends the request described by the comment's "delete" link. Only the server is affected.
        /// The passed element, and any tree built by RetrieveComments, keep the comment and its
        /// children.
        /// </summary>
        public static void DeleteCommentOnServer(CommentElement comment, IRequestAdapter requestAdapter) {
            RESTLinkElement deleteCommentLink = comment.GetLinkElement("delete");
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(deleteCommentLink.Uri, deleteCommentLink.Method, null, "text/xml;charset=UTF-8", "application/xml", null);
            webResponse.Close();
        }

        #endregion

        #region Comment - Retrieve

        /// <summary>
        /// Builds the comment tree for one object in two passes. The first pass parses every
        /// comment into a flat map by CommentId and loads attachment metadata. The second pass
        /// attaches each comment to its parent's Children. Only root comments (ParentId 0) are
        /// returned, and deeper ones are reached through Children. For example, comments 5(parent
        /// 0), 7(parent 5) and 9(parent 7) give {5}, with 5.Children = {7} and 7.Children = {9}.
        /// </summary>
        public static Dictionary<long, CommentElement> RetrieveComments(System.Uri commentServiceUri, long objectTypeId, string objectId, IRequestAdapter requestAdapter) {
            Dictionary<long, CommentElement> rootCommentsDictionary = new Dictionary<long, CommentElement>();
            Dictionary<long, CommentElement> allCommentsDictionary = new Dictionary<long, CommentElement>();

            StringBuilder commentServiceUriString = new StringBuilder(commentServiceUri.OriginalString);
            commentServiceUriString.Replace("{object-type-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            commentServiceUriString.Replace("{object-id}", objectId);
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(commentServiceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentGetResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentGetResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList getCommentResult = commentGetResponse.GetElementsByTagName("comment");
            foreach (XmlNode commentNode in getCommentResult) {
                CommentElement commentElement = new CommentElement(commentNode);
                // A repeated CommentId in the reply makes Add throw ArgumentException before the
                // tree is built.
                allCommentsDictionary.Add(commentElement.CommentId, commentElement);
                // Each comment that reports attachments costs one extra GET here, so the number of
                // requests grows with the number of commented items.
                if (commentElement.HasAttachments) {
                    commentElement.AddToAttachmentItemsMetadata(RetrieveAttachmentMetadataCollection(commentElement, requestAdapter));
                }
            }

            // Linking waits until every comment is in the flat map because a reply may list a
            // child before its parent. If a ParentId is not among the returned comments, the
            // indexer throws KeyNotFoundException.
            foreach (CommentElement commentElement in allCommentsDictionary.Values) {
                if (commentElement.ParentId == 0) {
                    rootCommentsDictionary.Add(commentElement.CommentId, commentElement);
                } else {
                    allCommentsDictionary[commentElement.ParentId].Children.Add(commentElement.CommentId, commentElement);
                }
            }
            return rootCommentsDictionary;
        }

        #endregion

        #region Comment - Update

        /// <summary>
        /// Sends a new author, parent, priority, subject and text to the comment's "update" link.
        /// originalComment supplies only that link and is not modified. The body is a bare
        /// &lt;comment&gt; without the &lt;comments&gt; wrapper or object identifiers, because the
        /// link already identifies the target. The return value is a new element parsed from the
        /// reply, with attachments reloaded when it has any.
        /// </summary>
        public static CommentElement UpdateComment(CommentElement originalComment, long parentId, CommentPriority priority, string author, string subject, string commentBody, IRequestAdapter requestAdapter) {
            RESTLinkElement updateCommentLink = originalComment.GetLinkElement("update");
            StringBuilder commentUpdateContent = new StringBuilder();
            commentUpdateContent.Append("<comment>");
            commentUpdateContent.AppendFormat("<author><![CDATA[{0}]]></author>", EscapeCData(author));
            commentUpdateContent.AppendFormat("<parentId>{0}</parentId>", parentId);
            commentUpdateContent.AppendFormat("<priority>{0}</priority>", ((byte)priority).ToString(CultureInfo.InvariantCulture));
            commentUpdateContent.AppendFormat("<subject><![CDATA[{0}]]></subject>", EscapeCData(subject));
            commentUpdateContent.AppendFormat("<text><![CDATA[{0}]]></text>", EscapeCData(commentBody));
            commentUpdateContent.Append("</comment>");

            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(updateCommentLink.Uri, updateCommentLink.Method, commentUpdateContent.ToString(), "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentSaveResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentSaveResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList commentSaveResult = commentSaveResponse.GetElementsByTagName("comment");
            CommentElement updatedComment = new CommentElement(commentSaveResult[0]);
            if (updatedComment.HasAttachments) {
                updatedComment.AddToAttachmentItemsMetadata(RetrieveAttachmentMetadataCollection(updatedComment, requestAdapter));
            }

            return updatedComment;
        }

        #endregion    

        #region Notification - Retrieve

        /// <summary>
        /// Lists a user's notifications. An optional type filter is added as a query string.
        /// </summary>
        public static Dictionary<long, NotificationElement> RetrieveNotifications(System.Uri notificationServiceUri, string userid, IRequestAdapter requestAdapter, short[] notificationTypesOfInterest = null) {
            Dictionary<long, NotificationElement> notificationsDictionary = new Dictionary<long, NotificationElement>();
            StringBuilder notificationsServiceUriString = new StringBuilder(notificationServiceUri.OriginalString);
            notificationsServiceUriString.Replace("{user-id}", userid);
            // The first separator is '=' and later ones are ',', so {1, 4, 9} produces
            // "?types=1,4,9". With a null or empty array no query string is added, and all types
            // are requested.
            if (notificationTypesOfInterest != null && notificationTypesOfInterest.Length > 0) {
                char separator = '=';
                notificationsServiceUriString.Append("?types");
                foreach (short type in notificationTypesOfInterest) {
                    notificationsServiceUriString.Append(separator);
                    notificationsServiceUriString.Append(type);
                    separator = ',';
                }
            }
            HttpWebResponse response = requestAdapter.MakeHttpWebRequest(new System.Uri(notificationsServiceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument notificationsCollection = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                notificationsCollection.Load(inputStream);
            }
            response.Close();

            XmlNodeList notificationNodes = notificationsCollection.GetElementsByTagName("notification");
            foreach (XmlNode notificationNode in notificationNodes) {
                NotificationElement notification = new NotificationElement(notificationNode);
                // Notifications are keyed by Id. A duplicate Id in the reply makes Add throw.
                notificationsDictionary.Add(notification.Id, notification);
            }
            return notificationsDictionary;
        }

        #endregion
                
        #region Comment Summary Information - Retrieve

        /// <summary>
        /// Gets the comment summary for one object. The combined "{object-type-id}/{object-id}"
        /// segment is replaced by the type id alone, and the object id moves to the query. For
        /// example, ".../{object-type-id}/{object-id}" with 42 and "A7" becomes ".../42?id=A7". The
        /// Replace only matches when both placeholders appear together with a slash between them.
        /// </summary>
        public static CommentSummaryInfoElement RetrieveCommentSummaryInfoFor(
            System.Uri commentServiceUri,
            long objectTypeId,
            string objectId,
            IRequestAdapter requestAdapter) 
        {
            StringBuilder commentServiceUriString = new StringBuilder(commentServiceUri.OriginalString);
            commentServiceUriString.Replace("{object-type-id}/{object-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));
            commentServiceUriString.AppendFormat("?id={0}", objectId);
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(commentServiceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentGetResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentGetResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList getCommentSummaryInfoResult = commentGetResponse.GetElementsByTagName("summary");
            // Only the first summary element is read.
            return new CommentSummaryInfoElement(getCommentSummaryInfoResult[0]);
        }

        /// <summary>
        /// Gets summaries for objects of mixed types in one GET. The whole
        /// "/{object-type-id}/{object-id}" tail, leading slash included, is removed. Each object is
        /// then added as "id=type_id", joined with '?' first and '&amp;' after. For example,
        /// (42,"A7") and (43,"B1") give "...?id=42_A7&amp;id=43_B1". Null or empty input returns
        /// null.
        /// </summary>
        public static Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(
            System.Uri commentServiceUri,
            ObjectElement[] objectElements,
            IRequestAdapter requestAdapter) {

            if (objectElements == null || objectElements.LongLength == 0) {
                return null;
            }

            Dictionary<ObjectElement, CommentSummaryInfoElement> commentSummaryInfoDictionary = new Dictionary<ObjectElement, CommentSummaryInfoElement>();
            char delimiter = '?';
            StringBuilder serviceUriString = new StringBuilder(commentServiceUri.OriginalString);
            serviceUriString.Replace("/{object-type-id}/{object-id}", "");

            foreach (ObjectElement objectElement in objectElements) {
                serviceUriString.Append(delimiter);
                serviceUriString.AppendFormat("id={0}_{1}", objectElement.ObjectTypeId, objectElement.ObjectId);
                delimiter = '&';
            }
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(serviceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentGetResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentGetResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList getCommentSummaryInfoResult = commentGetResponse.GetElementsByTagName("summary");
            foreach (XmlNode csiNode in getCommentSummaryInfoResult) {
                CommentSummaryInfoElement csiElement = new CommentSummaryInfoElement(csiNode);
                // Keys are new ObjectElement instances built from the type and id in each reply
                // summary, not the instances the caller passed in.
                commentSummaryInfoDictionary.Add(new ObjectElement(csiElement.ObjectTypeId, csiElement.ObjectId), csiElement);
            }

            return commentSummaryInfoDictionary;
        }

        /// <summary>
        /// Same-type variant. The type id replaces the placeholder pair in the path, and each
        /// object id becomes its own id parameter. For example, 42 with {"A7","B1"} gives
        /// ".../42?id=A7&amp;id=B1". Null or empty input returns null.
        /// </summary>
        public static Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(
            System.Uri commentServiceUri,
            long objectTypeId, 
            string [] objectIds,
            IRequestAdapter requestAdapter) {

            if (objectIds == null || objectIds.LongLength == 0) {
                return null;
            }

            Dictionary<ObjectElement, CommentSummaryInfoElement> commentSummaryInfoDictionary = new Dictionary<ObjectElement, CommentSummaryInfoElement>();
            char delimiter = '?';
            StringBuilder serviceUriString = new StringBuilder(commentServiceUri.OriginalString);
            serviceUriString.Replace("{object-type-id}/{object-id}", objectTypeId.ToString(System.Globalization.CultureInfo.InvariantCulture));

            foreach (string objectId in objectIds) {
                serviceUriString.Append(delimiter);
                serviceUriString.AppendFormat("id={0}", objectId);
                delimiter = '&';
            }
            HttpWebResponse webResponse = requestAdapter.MakeHttpWebRequest(new System.Uri(serviceUriString.ToString()), WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument commentGetResponse = new XmlDocument();
            using (Stream inputStream = webResponse.GetResponseStream()) {
                commentGetResponse.Load(inputStream);
            }
            webResponse.Close();

            XmlNodeList getCommentSummaryInfoResult = commentGetResponse.GetElementsByTagName("summary");
            foreach (XmlNode csiNode in getCommentSummaryInfoResult) {
                CommentSummaryInfoElement csiElement = new CommentSummaryInfoElement(csiNode);
                commentSummaryInfoDictionary.Add(new ObjectElement(csiElement.ObjectTypeId, csiElement.ObjectId), csiElement);
            }

            return commentSummaryInfoDictionary;
        }

        #endregion

        #region Application - Retrieve
        /// <summary>
        /// Unlike most calls here, this one uses the static WebRequestUtil rather than an
        /// IRequestAdapter. The configuration URI is requested as given, and applications are keyed
        /// by Name, so a repeated name throws.
        /// </summary>
        public static Dictionary<string, ApplicationElement> RetrieveAvailableApplications(System.Uri configurationServiceUri) {
            Dictionary<string, ApplicationElement> applicationsDictionary = new Dictionary<string, ApplicationElement>();
            HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(configurationServiceUri, WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument applicationsCollection = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                applicationsCollection.Load(inputStream);
            }
            response.Close();

            XmlNodeList applicationNodes = applicationsCollection.GetElementsByTagName("application");
            foreach (XmlNode applicationNode in applicationNodes) {
                ApplicationElement application = new ApplicationElement(applicationNode);
                applicationsDictionary.Add(application.Name, application);
            }
            return applicationsDictionary;
        }

        /// <summary>
        /// Always issues a GET to the application's "self" link and does not use that link's
        /// method. Each setting's "key" and "value" children become one dictionary entry.
        /// </summary>
        public static Dictionary<string, string> RetrieveApplicationSettings(ApplicationElement application) {
            Dictionary<string, string> applicationSettingsDictionary = new Dictionary<string, string>();
            HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(application.GetLinkElement("self").Uri, WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument applicationSettingsCollection = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                applicationSettingsCollection.Load(inputStream);
            }
            response.Close();

            XmlNodeList settingNodes = applicationSettingsCollection.GetElementsByTagName("setting");
            foreach (XmlNode settingNode in settingNodes) {
                string key = null;
                string value = null;
                foreach(XmlNode child in settingNode.ChildNodes) {
                    switch (child.Name) {
                        case "key":
                            key = child.InnerText;
                            break;
                        case "value":
                            value = child.InnerText;
                            break;
                    }
                }
                // A setting with no key child is skipped, and one with no value child is stored
                // with a null value. Indexer assignment means a later duplicate key overwrites an
                // earlier one. For example, two settings with key "x" and values "1" then "2"
                // leave x = "2".
                if (key != null)
                {
                    applicationSettingsDictionary[key] = value;
                }
            }

            return applicationSettingsDictionary;
        }
        #endregion

        #region Notification - Retrieve Types
        /// <summary>
        /// Lists notification types from the given URI through WebRequestUtil, keyed by Name. A
        /// repeated name throws.
        /// </summary>
        public static Dictionary<string, NotificationType> RetrieveNotificationTypes(System.Uri notificationTypeServiceUri) {
            Dictionary<string, NotificationType> notificationTypesDictionary = new Dictionary<string, NotificationType>();
            HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(notificationTypeServiceUri, WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument notificationTypesCollection = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                notificationTypesCollection.Load(inputStream);
            }
            response.Close();

            XmlNodeList typeNodes = notificationTypesCollection.GetElementsByTagName("type");
            foreach (XmlNode typeNode in typeNodes) {
                NotificationType notificationType = new NotificationType(typeNode);
                notificationTypesDictionary.Add(notificationType.Name, notificationType);
            }
            return notificationTypesDictionary;
        }
        #endregion

        #region ObjectType - Retrieve
        /// <summary>
        /// Same pattern for object types: "type" elements keyed by Name, with duplicates throwing.
        /// </summary>
        public static Dictionary<string, ObjectType> RetrieveObjectTypes(System.Uri objectTypeIdentifierServiceUri) {
            Dictionary<string, ObjectType> objectTypesDictionary = new Dictionary<string, ObjectType>();
            HttpWebResponse response = WebRequestUtil.MakeHttpWebRequest(objectTypeIdentifierServiceUri, WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument objectTypesCollection = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                objectTypesCollection.Load(inputStream);
            }
            response.Close();

            XmlNodeList typeNodes = objectTypesCollection.GetElementsByTagName("type");
            foreach (XmlNode typeNode in typeNodes) {
                ObjectType objectType = new ObjectType(typeNode);
                objectTypesDictionary.Add(objectType.Name, objectType);
            }
            return objectTypesDictionary;
        }
        #endregion

        #region ServicesRegistry
        /// <summary>
        /// Appends "?types=REST" to the registry URI, so only REST entries are requested. Each
        /// returned service is keyed by Name, and a repeated name throws.
        /// </summary>
        public static Dictionary<string, ServiceMetadata> RetrieveServicesRegistry(System.Uri serviceRegistryUri, IRequestAdapter requestAdapter) {
            Dictionary<string, ServiceMetadata> servicesRegistry = new Dictionary<string, ServiceMetadata>();

            string serviceRegistryWithQueryParameters = string.Format(CultureInfo.InvariantCulture, @"{0}?types={1}", serviceRegistryUri.OriginalString, "REST");
            System.Uri servicesRegistryUri = new System.Uri(serviceRegistryWithQueryParameters);
            HttpWebResponse response = requestAdapter.MakeHttpWebRequest(servicesRegistryUri, WebRequestMethod.GET, null, "text/xml;charset=UTF-8", "application/xml", null);
            XmlDocument servicesRegistryInfo = new XmlDocument();
            using (Stream inputStream = response.GetResponseStream()) {
                servicesRegistryInfo.Load(inputStream);
            }
            response.Close();

            XmlNodeList serviceNodes = servicesRegistryInfo.GetElementsByTagName("service");
            foreach (XmlNode serviceNode in serviceNodes) {
                ServiceMetadata service = new ServiceMetadata(serviceNode);
                servicesRegistry.Add(service.Name, service);
            }
            return servicesRegistry;
        }
        #endregion
    }

    #region REST Link Element

    /// <summary>
    /// Read-only view of one link element's attributes. "rel" names the link that the lookups above
    /// search for (such as "delete" or "update"), "href" gives its absolute target, "method" gives
    /// the HTTP verb, and "uri" keeps an extra raw string.
    /// </summary>
    public class RESTLinkElement {

        /// <summary>
        /// True only when a method attribute was present and non-empty. The Method getter depends
        /// on it.
        /// </summary>
        bool hasAMethodDefined;
        WebRequestMethod method;
        string name;
        string relativeUriString;
        System.Uri uri;

        /// <summary>
        /// Reads each attribute by name and ignores any others. Fields whose attribute is absent
        /// keep their defaults: null uri, name and relative URI string, and no method. An href that
        /// is not an absolute URI makes the System.Uri constructor throw UriFormatException.
        /// </summary>
        internal RESTLinkElement(XmlAttributeCollection linkAttributes) {
            foreach (XmlAttribute attribute in linkAttributes) {
                switch (attribute.Name) {
                    case "href":
                        this.uri = new System.Uri(attribute.Value);
                        break;
                    case "method":
                        this.hasAMethodDefined = !string.IsNullOrEmpty(attribute.Value);
                        // Enum.Parse is case-sensitive here, so the value must match a
                        // WebRequestMethod member name exactly, or ArgumentException is thrown. An
                        // empty value stores GET but leaves hasAMethodDefined false, so Method
                        // still refuses to return it.
                        this.method = this.hasAMethodDefined ? (WebRequestMethod)Enum.Parse(typeof(WebRequestMethod), attribute.Value) : WebRequestMethod.GET;
                        break;
                    case "rel":
                        this.name = attribute.Value;
                        break;
                    case "uri":
                        // Kept as the raw attribute text. Nothing here resolves it against href.
                        this.relativeUriString = attribute.Value;
                        break;
                }
            }
        }

        public bool HasAMethodDefined {
            get {
                return this.hasAMethodDefined;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when no method was defined. The delete, update and
        /// attachment calls above read this property, so they fail on links that lack a method
        /// attribute.
        /// </summary>
        public WebRequestMethod Method {
            get {
                if (!this.hasAMethodDefined) {
                    throw new InvalidOperationException();
                }
                return this.method;
            }
        }   

        public string Name {
            get {
                return this.name;
            }
        }

        public string RelativeUriString {
            get {
                return this.relativeUriString;
            }
        }

        /// <summary>
        /// Null when the element had no href attribute.
        /// </summary>
        public System.Uri Uri {
            get {
                return this.uri;
            }
        }
    }
    #endregion
}
