/*
 * Reads one comment from an XML node into fields for author, text, subject, creation time, ids,
 * priority and links, unescaping text values with Util.UnescapeXML and parsing numbers with the
 * invariant culture. Attachment metadata and replies are not read from the node. The attachments
 * dictionary is filled afterwards through the internal AddToAttachmentItemsMetadata overloads.
 * Children and AttachmentItemsMetadata return the dictionaries themselves. HasAttachments looks
 * only for a "get-attachments" link, so it can be true while the attachment dictionary is still
 * empty.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using GARRETRA.EC.Utilities;
using CommentPriority = GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses.CommentPriority;


namespace GARRETRA.EC.Directory
{
  public class CommentElement
  {
    private Dictionary<long, AttachmentItemMetadata>  attachmentItemsMetadata;
    private Dictionary<long, CommentElement>          children;
    private Dictionary<string, RESTLinkElement>       linkElements;
    private long                                      commentId;
    private long                                      objectTypeId,  
                                                      parentId;
    private string                                    author,
                                                      commentBody,
                                                      createdOn,
                                                      objectId,
                                                      subject;
    private CommentPriority                           priority;


    internal CommentElement(XmlNode commentElementXmlNode)
    {
      this.attachmentItemsMetadata = new System.Collections.Generic.Dictionary<long, AttachmentItemMetadata>();
      this.children = new System.Collections.Generic.Dictionary<long, CommentElement>();
      // All three collections exist before parsing, so the getters and ToString never meet a null
      // dictionary, even for an empty node.
      this.linkElements = new System.Collections.Generic.Dictionary<string, RESTLinkElement>();
      
      foreach (XmlNode commentElement in commentElementXmlNode.ChildNodes)
      {
        switch (commentElement.Name)
        {
          case "author":
            this.author = Util.UnescapeXML(commentElement.InnerXml);
            break;

          case "createdOn":
            // Kept as the unescaped string; no date parsing or validation happens here.
            this.createdOn = Util.UnescapeXML(commentElement.InnerXml);
            break;

          case "id":
            // Non-numeric text or a value beyond the long range throws; a node without an id child
            // leaves 0.
            this.commentId = Int64.Parse(commentElement.InnerXml, CultureInfo.InvariantCulture);
            break;

          case "link":
            RESTLinkElement linkElement = new RESTLinkElement(commentElement.Attributes);
            // Duplicate link names throw from Dictionary.Add.
            this.linkElements.Add(linkElement.Name, linkElement);
            break;

          case "objectId":
            this.objectId = Util.UnescapeXML(commentElement.InnerXml);
            break;

          case "objectTypeId":
            this.objectTypeId = Int64.Parse(commentElement.InnerXml, CultureInfo.InvariantCulture);
            break;

          case "parentId":
            this.parentId = Int64.Parse(commentElement.InnerXml, CultureInfo.InvariantCulture);
            break;

          case "priority":
            // Enum.Parse is case-sensitive and throws on a name that is no CommentPriority member;
            // without a priority child the field keeps the enum's zero value.
            this.priority = (CommentPriority)Enum.Parse(typeof(CommentPriority), commentElement.InnerXml);
            break;

          case "subject":
            this.subject = Util.UnescapeXML(commentElement.InnerXml);
            break;

          case "text":
            this.commentBody = Util.UnescapeXML(commentElement.InnerXml);
            break;
        }
      }
    }


    internal void AddToAttachmentItemsMetadata(AttachmentItemMetadata newAttachmentItem)
    {
      // Keyed by AttachmentId; an id already present makes Add throw, and the dictionary is left
      // unchanged.
      this.attachmentItemsMetadata.Add(newAttachmentItem.AttachmentId, newAttachmentItem);
    }


    internal void AddToAttachmentItemsMetadata(Dictionary<long, AttachmentItemMetadata> newAttachmentItems)
    {
      // Each item is keyed by its own AttachmentId, not by the incoming key; a duplicate id throws
      // midway, leaving the items added earlier in this call in place.
      foreach (AttachmentItemMetadata newAttachmentItem in newAttachmentItems.Values)
      {
        this.attachmentItemsMetadata.Add(newAttachmentItem.AttachmentId, newAttachmentItem);
      }
    }


    public string Author
    {
      get
      {
        return this.author;
      }
    }


    public Dictionary<long, CommentElement> Children
    {
      get
      {
        // Returns the dictionary itself, so changes made through this property change the comment.
        return this.children;
      }
    }


    public string CommentBody
    {
      get
      {
        return this.commentBody;
      }
    }


    public long CommentId
    {
      get
      {
        return this.commentId;
      }
    }


    public string CreatedOn
    {
      get
      {
        return this.createdOn;
      }
    }


    public Dictionary<long, AttachmentItemMetadata> AttachmentItemsMetadata
    {
      get
      {
        // Returns the dictionary itself, not a copy.
        return this.attachmentItemsMetadata;
      }
    }


    public RESTLinkElement GetLinkElement(string name)
    {
      return (this.linkElements.ContainsKey(name) ? this.linkElements[name] : null);
    }


    public bool HasAttachments
    {
      get
      {
        // True only when a get-attachments link was parsed; the attachment metadata dictionary is
        // not consulted.
        return ((this.linkElements.ContainsKey("get-attachments")) ? (true) : (false));
      }
    }


    public string ObjectId
    {
      get
      {
        return this.objectId;
      }
    }


    public long ObjectTypeId
    {
      get
      {
        return this.objectTypeId;
      }
    }


    public long ParentId
    {
      get
      {
        return this.parentId;
      }
    }


    public CommentPriority Priority
    {
      get
      {
        return this.priority;
      }
    }


    public string Subject
    {
      get
      {
        return this.subject;
      }
    }


		///////////////////////////////////////////////////////////////////////////////
    // Standard .NET class methods
    ///////////////////////////////////////////////////////////////////////////////

    public override string ToString()
    {
      StringBuilder description = new StringBuilder("<CommentElement: ");

      description.AppendFormat("id={0}, parentId={1}, priority={2}, ", this.commentId, this.parentId, this.priority.ToString());
      description.AppendFormat("objectTypeId={0}, objectId={1}, createdOn={2}, ", this.objectTypeId, this.objectId, this.createdOn);
      // replyCount is the number of entries currently in Children, which is empty right after
      // construction.
      description.AppendFormat("author={0}, replyCount={1}, hasAttachments={2} ", this.author, this.children.Keys.Count, this.HasAttachments.ToString());
      description.AppendFormat("subject={0}, text={1}>", this.subject, this.commentBody);
      
      return description.ToString();
    }
  } // End of CommentElement class.
}
