/*
 * Talks to the comment web service over XML: it builds comment request bodies, substitutes object
 * type and id into URI templates, and reads comment or summary elements from responses with an
 * XmlReader, wrapping each in a CommentElement or CommentSummaryInfoElement. Delete and update
 * follow links already held on a CommentElement, so those comments must first come from a retrieve
 * or create call. Listing and updating also call into the attachment proxy to fill in attachment
 * metadata, and every call passes the same cookie container so session cookies persist.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using GARRETRA.EC.GARRETRAWebExtensions;

using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    public static class RESTCommentServiceProxy
    {
        /// <summary>
        /// Text inside CDATA cannot contain the terminator, so each ]]&gt; is split across two
        /// sections: a]]&gt;b becomes a]]]]&gt;&lt;![CDATA[&gt;b, which a parser reads back as
        /// a]]&gt;b. Null passes through, and AppendFormat then writes an empty section.
        /// </summary>
        internal static string EscapeCData(string value)
        {
            return value == null ? null : value.Replace("]]>", "]]]]><![CDATA[>");
        }

        public static CommentElement CreateComment(Uri commentServiceUri, long objectTypeId, string objectId, long parentId, CommentPriority priority, string author, string subject, string commentBody, CookieContainer sessionCookieContainer)
        {
            //Substitute the object-id and object-type-id with the correct values, and if any extra url parameters to append
            StringBuilder commentServiceUriSpec = new StringBuilder(commentServiceUri.OriginalString);

            // Both placeholders are replaced in the template text, so a template such as
            // .../{object-type-id}/{object-id}/comments with type 7 becomes .../7/<escaped
            // id>/comments.
            commentServiceUriSpec.Replace("{object-type-id}", objectTypeId.ToString(CultureInfo.InvariantCulture));
            commentServiceUriSpec.Replace("{object-id}", objectId.EscapeObjectIdForUrl());
            commentServiceUri = new Uri(commentServiceUriSpec.ToString());

            StringBuilder xml = new StringBuilder();

            // The new comment is wrapped in a comments element; free text goes in CDATA through
            // EscapeCData, numeric fields are written bare, and the priority enum is sent as its
            // byte value.
            xml.Append("<comments><comment>");
            xml.AppendFormat("<author><![CDATA[{0}]]></author>", EscapeCData(author));
            xml.AppendFormat("<objectId><![CDATA[{0}]]></objectId>", objectId.EscapeObjectIdForUrl());
            xml.AppendFormat("<objectTypeId>{0}</objectTypeId>", objectTypeId);
            xml.AppendFormat("<parentId>{0}</parentId>", parentId);
            xml.AppendFormat("<priority>{0}</priority>", ((byte)priority).ToString(CultureInfo.InvariantCulture));
            xml.AppendFormat("<subject><![CDATA[{0}]]></subject>", EscapeCData(subject));
            xml.AppendFormat("<text><![CDATA[{0}]]></text>", EscapeCData(commentBody));
            xml.Append("</comment></comments>");

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    commentServiceUri, WebRequestMethod.POST, xml.ToString(), "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            // XNode.ReadFrom consumes the whole element and leaves the reader on
                            // the following node, so only the else branch calls Read; reading
                            // again after ReadFrom would skip a sibling.
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "comment") // Parent node is: comments, child: comment
                            {
                                //Element where query data located
                                XElement commentNode = XNode.ReadFrom(reader) as XElement;
                                // Only the first comment in the response is used; returning here
                                // disposes the reader, stream and response through the enclosing
                                // using blocks.
                                return new CommentElement(commentNode);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        // Reached when the response holds no comment element.
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Only the server copy is removed; nothing here detaches the comment from a parent's
        /// Children or from any dictionary the caller holds.
        /// </summary>
        public static void DeleteCommentOnServer(CommentElement comment, CookieContainer sessionCookieContainer)
        {
            RESTLinkElement restLink = null;

            // get the ;delete; link to delete the comment the user selected in grid
            restLink = comment.GetLinkElement("delete");

            // make web request to middle-tier to delete the comment
            using (RESTCommonServicesAPIs.MakeHttpWebRequest(restLink.Uri, restLink.Method, null, "application/xml", sessionCookieContainer))
            {
                // above call, will throw a WebException exception if a problem occured so no need to parse the response, just close it
            }
        }

        /// <summary>
        /// Fetches every comment for one object and rebuilds the reply tree: the result holds only
        /// comments whose ParentId is 0, and replies hang under their parent's Children. Each
        /// comment with attachments costs one more request for its attachment metadata, made while
        /// the comment list response is still open.
        /// </summary>
        public static Dictionary<long, CommentElement> RetrieveComments(Uri commentServiceUri, long objectTypeId, string objectId, CookieContainer sessionCookieContainer)
        {
            Dictionary<long, CommentElement> rootComments = new Dictionary<long, CommentElement>();
            Dictionary<long, CommentElement> comments = new Dictionary<long, CommentElement>();

            //Substitute the object-id and object-type-id with the correct values, and if any extra url parameters to append
            StringBuilder commentServiceUriSpec = new StringBuilder(commentServiceUri.OriginalString);

            commentServiceUriSpec.Replace("{object-type-id}", objectTypeId.ToString(CultureInfo.InvariantCulture));
            commentServiceUriSpec.Replace("{object-id}", objectId.EscapeObjectIdForUrl());

            using (HttpWebResponse response = RESTCommonServicesAPIs.MakeHttpWebRequest(new Uri(commentServiceUriSpec.ToString()), WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
            {
                using (Stream itemStream = response.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(itemStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "comment") //Parent node is: comments, child: comment
                            {
                                //Element where query data located
                                XElement commentNode = XNode.ReadFrom(reader) as XElement;
                                CommentElement commentElement = new CommentElement(commentNode);
                                // Add throws ArgumentException if the response repeats a comment
                                // id.
                                comments.Add(commentElement.CommentId, commentElement);

                                if (commentElement.HasAttachments)
                                {
                                    commentElement.AddToAttachmentItemsMetadata(RESTAttachmentServiceProxy.RetrieveAttachmentMetadataCollection(commentElement, sessionCookieContainer));
                                }

                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                    }
                }
            }

            // Linking waits until the whole response is read, so a reply listed before its parent
            // still finds it in the flat dictionary.
            foreach (CommentElement comment in comments.Values)
            {
                if (comment.ParentId == 0)
                {
                    rootComments.Add(comment.CommentId, comment);
                }
                else
                {
                    // For ids 1 (parent 0), 2 (parent 1) and 3 (parent 2), the result holds only
                    // 1, with 2 in 1's Children and 3 in 2's. A parent id not among the returned
                    // comments makes the indexer throw KeyNotFoundException.
                    comments[comment.ParentId].Children.Add(comment.CommentId, comment);
                }
            }

            return rootComments;
        }

        /// <summary>
        /// Gets the summary for a single object, with the object id sent in the query string rather
        /// than the path. Returns the first summary element, or null if there is none.
        /// </summary>
        public static CommentSummaryInfoElement RetrieveCommentSummaryInfoFor(Uri commentServiceUri, long objectTypeId, string objectId, CookieContainer sessionCookieContainer)
        {
            StringBuilder commentServiceUriSpec = new StringBuilder(commentServiceUri.OriginalString);

            // The combined {object-type-id}/{object-id} segment is replaced by the type id alone,
            // then ?id= and the escaped object id are appended, so
            // .../{object-type-id}/{object-id} with type 7 becomes .../7?id=<escaped id>.
            commentServiceUriSpec.Replace("{object-type-id}/{object-id}", objectTypeId.ToString(CultureInfo.InvariantCulture));
            commentServiceUriSpec.AppendFormat("?id={0}", objectId.EscapeObjectIdForUrl());

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    new Uri(commentServiceUriSpec.ToString()), WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "summary")
                            {
                                XElement commentSummaryNode = XNode.ReadFrom(reader) as XElement;
                                return new CommentSummaryInfoElement(commentSummaryNode);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for summaries of many objects, possibly of different types, in one GET. Returns
        /// null for a null or empty array and an empty dictionary when the response has no summary
        /// elements.
        /// </summary>
        public static Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(Uri commentSummaryServiceUri, ObjectElement[] objectElements, CookieContainer sessionCookieContainer)
        {
            if (objectElements == null || objectElements.Length == 0)
            {
                return null;
            }

            Dictionary<ObjectElement, CommentSummaryInfoElement> summaryComments = new Dictionary<ObjectElement, CommentSummaryInfoElement>();

            // The first id is prefixed with ? and every later one with &, so three objects give
            // ?id=1_a&id=2_b&id=3_c, each id joining ObjectTypeId and ObjectId with an underscore.
            char seperator = '?';
            StringBuilder commentServiceUriSpec = new StringBuilder(commentSummaryServiceUri.OriginalString);
            foreach (ObjectElement objectElement in objectElements)
            {
                commentServiceUriSpec.Append(seperator);
                commentServiceUriSpec.AppendFormat("id={0}_{1}", objectElement.ObjectTypeId, objectElement.ObjectId);
                seperator = '&';
            }
            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    new Uri(commentServiceUriSpec.ToString()), WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "summary")
                            {
                                XElement commentSummaryNode = XNode.ReadFrom(reader) as XElement;
                                CommentSummaryInfoElement info = new CommentSummaryInfoElement(commentSummaryNode);
                                // Keys are new ObjectElement instances built from the type and id
                                // echoed in the response, not the elements passed in; a repeated
                                // pair makes Add throw ArgumentException.
                                summaryComments.Add(new ObjectElement(info.ObjectTypeId, info.ObjectId), info);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        return summaryComments;
                    }
                }
            }
        }

        /// <summary>
        /// Batch lookup for objects sharing one type: the type id replaces the
        /// {object-type-id}/{object-id} segment and each escaped object id becomes its own id
        /// parameter, giving .../7?id=a&amp;id=b for type 7 and ids a and b. Null or empty input
        /// returns null, and keys come from the response as in the overload above.
        /// </summary>
        public static Dictionary<ObjectElement, CommentSummaryInfoElement> RetrieveCommentSummaryInfoFor(Uri commentServiceUri, long objectTypeId, string[] objectIds, CookieContainer sessionCookieContainer)
        {
            if (objectIds == null || objectIds.Length == 0)
            {
                return null;
            }

            Dictionary<ObjectElement, CommentSummaryInfoElement> summaryComments = new Dictionary<ObjectElement, CommentSummaryInfoElement>();

            char seperator = '?';
            StringBuilder commentServiceUriSpec = new StringBuilder(commentServiceUri.OriginalString);
            commentServiceUriSpec.Replace("{object-type-id}/{object-id}", objectTypeId.ToString(CultureInfo.InvariantCulture));
            foreach (string objectId in objectIds)
            {
                commentServiceUriSpec.Append(seperator);
                commentServiceUriSpec.AppendFormat("id={0}", objectId.EscapeObjectIdForUrl());
                seperator = '&';
            }
            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    new Uri(commentServiceUriSpec.ToString()), WebRequestMethod.GET, null, "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "summary")
                            {
                                XElement commentSummaryNode = XNode.ReadFrom(reader) as XElement;
                                CommentSummaryInfoElement info = new CommentSummaryInfoElement(commentSummaryNode);
                                summaryComments.Add(new ObjectElement(info.ObjectTypeId, info.ObjectId), info);
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        return summaryComments;
                    }
                }
            }
        }

        /// <summary>
        /// Sends the edited fields to the comment's own update link and returns a new
        /// CommentElement built from the reply; originalComment itself is not changed. Object id
        /// and type are not sent, and the body is a single comment element without the comments
        /// wrapper used when creating.
        /// </summary>
        public static CommentElement UpdateComment(CommentElement originalComment, long parentId, CommentPriority priority, string author, string subject, string commentBody, CookieContainer sessionCookieContainer)
        {
            RESTLinkElement restLink = null;

            // get the ;update; link
            restLink = originalComment.GetLinkElement("update");

            StringBuilder xml = new StringBuilder();
            xml.Append("<comment>");
            xml.AppendFormat("<author><![CDATA[{0}]]></author>", EscapeCData(author));
            xml.AppendFormat("<parentId>{0}</parentId>", parentId);
            xml.AppendFormat("<priority>{0}</priority>", ((byte)priority).ToString(CultureInfo.InvariantCulture));
            xml.AppendFormat("<subject><![CDATA[{0}]]></subject>", EscapeCData(subject));
            xml.AppendFormat("<text><![CDATA[{0}]]></text>", EscapeCData(commentBody));
            xml.Append("</comment>");

            using (HttpWebResponse webResponse =
               RESTCommonServicesAPIs.MakeHttpWebRequest(
                    restLink.Uri, restLink.Method, xml.ToString(), "application/xml", sessionCookieContainer))
            {
                using (Stream responseStream = webResponse.GetResponseStream())
                {
                    using (XmlReader reader = XmlReader.Create(responseStream))
                    {
                        reader.MoveToContent();
                        while (!reader.EOF)
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == "comment") // Parent node is: comments, child: comment
                            {
                                //Element where query data located
                                XElement commentNode = XNode.ReadFrom(reader) as XElement;
                                CommentElement refreshComment = new CommentElement(commentNode);
                                // When the reply reports attachments, one more request fetches
                                // their metadata before the comment is returned, as
                                // RetrieveComments does; null comes back if the reply has no
                                // comment element.
                                if (refreshComment.HasAttachments)
                                {
                                    refreshComment.AddToAttachmentItemsMetadata(RESTAttachmentServiceProxy.RetrieveAttachmentMetadataCollection(refreshComment, sessionCookieContainer));
                                }

                                return refreshComment;
                            }
                            else
                            {
                                reader.Read();
                            }
                        }
                        return null;
                    }
                }
            }
        }
    }
}
