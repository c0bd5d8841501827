using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Security.Authentication;
using System.Text;
using System.Xml;
using System.Xml.Linq;

using GARRETRA.EC.GARRETRAWebExtensions;
using GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses;

namespace GARRETRA.EC.Utilities.WIPRestServices.ProxyClasses
{
    /// <summary>
    /// Static wrappers for the attachment REST calls. Every URI and HTTP method is taken from the
    /// link elements carried by the comment or attachment metadata, never built here.
    /// </summary>
    public static class RESTAttachmentServiceProxy
    {
        /// <summary>
        /// Takes two round trips. The first creates the attachment metadata item and returns its id
        /// and links. The second uploads the file bytes to that item's update-contents link.
        /// </summary>
        public static AttachmentItemMetadata CreateAttachmentFor(CommentElement comment, string pathname, string description, CookieContainer sessionCookieContainer)
        {
            // get the add attachment link; found in the comment the user selected in grid
            RESTLinkElement restLink = comment.GetLinkElement("add-attachment");
            // The file is opened before any request, so a missing or unreadable file throws before
            // anything is created on the server. FileShare.ReadWrite lets the file stay open in
            // another program while it is read.
            using (FileStream attachedFileStream = File.Open(pathname, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {

                //Gather upload values needed to create the attachment for the comment; description & action = create
                AttachmentItemMetadata aim = null;
                StringBuilder xml = new StringBuilder();

                // build the request body that contains the meta info needed to create the attachment meta item in the comments.datastep
                // create the attachment meta item so we can get that attachment's unique attachment id
                xml.Append("<attachments><attachment>");
                // Description and file name go inside CDATA sections, so a "]]>" in them must be
                // split first or it would end the section early.
                xml.AppendFormat("<description><![CDATA[{0}]]></description>", RESTCommentServiceProxy.EscapeCData(description));
                xml.AppendFormat("<name><![CDATA[{0}]]></name>", RESTCommentServiceProxy.EscapeCData(Path.GetFileName(pathname)));
                xml.Append("</attachment></attachments>");

                // make the request to the server to create the attachment item in the comments.datastep
                using (HttpWebResponse response = RESTCommonServicesAPIs.MakeHttpWebRequest(restLink.Uri, restLink.Method, xml.ToString(), "application/xml", sessionCookieContainer))
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (XmlReader reader = XmlReader.Create(responseStream))
                        {
                            reader.MoveToContent();
                            while (!reader.EOF)
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "attachment") //Parent node is: attachments, child: attachment
                                {
                                    // ReadFrom consumes the whole element and leaves the reader on
                                    // the next node, so this branch must not also call Read or a
                                    // sibling element would be skipped. Every attachment element
                                    // is added to the comment, and aim keeps the last one read.
                                    XElement attachmentNode = XNode.ReadFrom(reader) as XElement;
                                    aim = new AttachmentItemMetadata(attachmentNode);
                                    comment.AddToAttachmentItemsMetadata(aim);
                                }
                                else
                                {
                                    reader.Read();
                                }
                            }
                        }
                    }
                }

                // get the update-contents link, found on the attachment itself
                restLink = aim.GetLinkElement("update-contents");

                // update the attachment that's been created on the server with its real content
                // create web request object: Method used must match link defined within the <?xml> for the attachment
                HttpWebRequest attachmentRequest = (HttpWebRequest)WebRequest.Create(restLink.Uri);
                attachmentRequest.Method = restLink.Method.ToString();
                attachmentRequest.CookieContainer = sessionCookieContainer;
                // The upload content type comes from the server's metadata for the attachment, not
                // from the file extension.
                attachmentRequest.ContentType = aim.DocumentType;

                // write the bits of the selected attachment up to the services
                using (Stream attachmentWebRequestStream = attachmentRequest.GetRequestStream())
                {
                    // Copies in 256-byte chunks until Read returns 0. For example, a 600-byte file
                    // is sent as 256, 256 and 88 bytes.
                    byte[] buffer = new byte[256];
                    int bytesReadCount;
                    while ((bytesReadCount = attachedFileStream.Read(buffer, 0, 256)) > 0)
                    {
                        attachmentWebRequestStream.Write(buffer, 0, bytesReadCount);
                    }

                    attachmentWebRequestStream.Flush();
                }

                // make actual request to update the attachment
                using (HttpWebResponse response = (HttpWebResponse)attachmentRequest.GetResponse())
                {
                    //above call, will throw a WebException exception if a problem occured so no need to parse the response, just close it
                }

                return aim;
            }

        }

        /// <param name="sessionCookieContainer">Cookie container to persist session, if security applied by middle-tier services.</param>
        public static void DeleteAttachmentItemOnServer(CommentElement comment, long attachmentId, CookieContainer sessionCookieContainer)
        {
            RESTLinkElement restLink = null;

            // get the ;delete; link to delete the attachment of the comment the user selected in grid
            AttachmentItemMetadata AttachmentItemMetadata = comment.AttachmentItemsMetadata[attachmentId];
            restLink = AttachmentItemMetadata.GetLinkElement("delete");

            // make web request to middle-tier to delete the attachment
            using (RESTCommonServicesAPIs.MakeHttpWebRequest(restLink.Uri, restLink.Method, null, "application/xml", sessionCookieContainer))
            {
                // above call, will throw a WebException exception if a problem occured so no need to parse the response, just close it
            }

            // The local entry is removed only after the delete request returns. If that call
            // throws, the comment keeps the entry.
            comment.AttachmentItemsMetadata.Remove(attachmentId);

        }

        public static Dictionary<long, AttachmentItemMetadata> RetrieveAttachmentMetadataCollection(CommentElement comment, CookieContainer sessionCookieContainer)
        {
            // A null comment gives null. A comment without attachments gives an empty dictionary,
            // and no request is made.
            if (comment == null)
            {
                return null;
            }

            Dictionary<long, AttachmentItemMetadata> response = new Dictionary<long, AttachmentItemMetadata>();

            if (comment.HasAttachments)
            {
                RESTLinkElement link = comment.GetLinkElement("get-attachments");
                using (HttpWebResponse webResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(link.Uri, link.Method, null, "application/xml", sessionCookieContainer))
                {
                    using (Stream xmlStream = webResponse.GetResponseStream())
                    {
                        using (XmlReader reader = XmlReader.Create(xmlStream))
                        {
                            reader.MoveToContent();
                            while (!reader.EOF)
                            {
                                if (reader.NodeType == XmlNodeType.Element && reader.Name == "attachment") //Parent node is: attachments, child: attachment
                                {
                                    XElement attachmentNode = XNode.ReadFrom(reader) as XElement;
                                    AttachmentItemMetadata aim = new AttachmentItemMetadata(attachmentNode);
                                    // Add throws if the response repeats an AttachmentId.
                                    response.Add(aim.AttachmentId, aim);
                                }
                                else
                                {
                                    reader.Read();
                                }
                            }
                        }
                    }
                }
            }
            return response;
        }

        public static void SaveAttachmentContentTo(string pathname, AttachmentItemMetadata attachmentItem, CookieContainer sessionCookieContainer)
        {
            RESTLinkElement restLink = attachmentItem.GetLinkElement("contents");
            using (HttpWebResponse webResponse = RESTCommonServicesAPIs.MakeHttpWebRequest(restLink.Uri, restLink.Method, null, attachmentItem.DocumentType, sessionCookieContainer))
            {
                using (Stream attachmentStream = webResponse.GetResponseStream())
                {
                    // FileMode.Create truncates an existing file. The file is opened only after
                    // the response arrives, so a failed request leaves any existing file
                    // untouched.
                    using (FileStream attachmentFile = File.Open(pathname, FileMode.Create))
                    {
                        byte[] buffer = new byte[256];
                        int bytesReadCount;
                        while ((bytesReadCount = attachmentStream.Read(buffer, 0, 256)) > 0)
                        {
                            attachmentFile.Write(buffer, 0, bytesReadCount);
                        }

                        attachmentFile.Flush();
                    }
                }
            }

        }
    }
}
