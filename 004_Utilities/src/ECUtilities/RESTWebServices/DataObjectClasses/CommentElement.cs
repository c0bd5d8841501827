/*
 * Builds a read-only view of one comment from a REST service XML element: scalar fields, named
 * links and attachment metadata. The internal AddToAttachmentItemsMetadata methods add metadata
 * after construction, along with a synthesized "get-attachments" GET link copied from
 * "add-attachment". Accessors that read attachment state first remove that link if the metadata
 * map is empty, so HasAttachments follows the metadata.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class CommentElement
	{
		#region Private Data Members

		/// <summary>
		/// Key of the link whose presence HasAttachments reports; a link of this name is removed
		/// whenever the metadata map is empty.
		/// </summary>
		private const string hasAttachmentKeyName = "get-attachments";
		/// <summary>
		/// Private object used only as the lock target for the attachment link bookkeeping; Monitor
		/// locks are reentrant, so the nested locking through HasAttachments and
		/// ValidateAttachmentStateInfo does not block.
		/// </summary>
		private NonMarshalByRefObjectInstanceLockingTarget ca2002RequiresPrivateMemberForInstanceLocking;

		private Dictionary<long, AttachmentItemMetadata> attachmentItemsMetadata;
		private string author;
		private Dictionary<long, CommentElement> children;
		private string commentBody;
		private long commentId;
		private string createdOn;
		private Dictionary<string, RESTLinkElement> linkElements;
		private string objectId;
		private long objectTypeId;
		private long parentId;
		private CommentPriority priority;
		private string subject;

		#endregion Private Data Members

		#region Constructor

		internal CommentElement(XElement commentElementXmlElement)
		{
			ca2002RequiresPrivateMemberForInstanceLocking = new NonMarshalByRefObjectInstanceLockingTarget("CommentElement");
			attachmentItemsMetadata = new Dictionary<long, AttachmentItemMetadata>();
			children = new Dictionary<long, CommentElement>();
			linkElements = new Dictionary<string, RESTLinkElement>();
			// Descendants walks nested elements at any depth, so a matching tag deeper in the tree
			// also sets its field, and a later match overwrites an earlier one.
			foreach (XElement xmlElement in commentElementXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "author":
						// Each value is the element's first child node as a string; FirstNode is
						// null for an element with no content, so every matched tag here must
						// carry text.
						author = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "createdOn":
						createdOn = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "id":
						commentId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "link":
						RESTLinkElement restLinkElement = new RESTLinkElement(xmlElement);
						// Links are keyed by name; Dictionary.Add throws on a second link with the
						// same name.
						linkElements.Add(restLinkElement.Name, restLinkElement);
						break;
					case "objectId":
						objectId = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "objectTypeId":
						objectTypeId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "parentId":
						parentId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "priority":
						// Case-sensitive parse; the text must be a CommentPriority member name or
						// a numeric value.
						priority = (CommentPriority) Enum.Parse(typeof(CommentPriority),xmlElement.FirstNode.ToString(),false);
						break;
					case "subject":
						subject = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "text":
						commentBody = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
				}
			}
		}

		#endregion Constructor

		/// <summary>
		/// Adds the get-attachments GET link, reusing the Uri and relative Uri of the
		/// add-attachment link, unless it is already present; without an add-attachment link
		/// nothing is added and HasAttachments stays false.
		/// </summary>
		private void AddLogicalHasAttachmentLinkElement()
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				if (!HasAttachments)
				{
					RESTLinkElement addAttachmentLink = GetLinkElement("add-attachment");
					if (addAttachmentLink == null)
						return;
					RESTLinkElement hasAttachmentLink = new RESTLinkElement(hasAttachmentKeyName, addAttachmentLink.Uri,
					                                                        addAttachmentLink.RelativeUriString, true,
					                                                        WebRequestMethod.GET);
					linkElements.Add(hasAttachmentLink.Name, hasAttachmentLink);
				}
			}
		}

		internal void AddToAttachmentItemsMetadata(AttachmentItemMetadata newAttachmentItem)
		{
			attachmentItemsMetadata.Add(newAttachmentItem.AttachmentId, newAttachmentItem);
			AddLogicalHasAttachmentLinkElement();
		}

		/// <summary>
		/// Stores each item keyed by AttachmentId, then adds the link once; a duplicate id throws
		/// from Add after earlier items are already stored.
		/// </summary>
		internal void AddToAttachmentItemsMetadata(Dictionary<long, AttachmentItemMetadata> newAttachmentItems)
		{
			foreach (AttachmentItemMetadata newAttachmentItem in newAttachmentItems.Values)
			{
				attachmentItemsMetadata.Add(newAttachmentItem.AttachmentId, newAttachmentItem);
			}
			AddLogicalHasAttachmentLinkElement();
		}

		/// <summary>
		/// Returns the live map after validation; if a caller empties it, the next validated access
		/// removes the link, e.g. add one item, clear the map, and HasAttachments returns false.
		/// </summary>
		public Dictionary<long, AttachmentItemMetadata> AttachmentItemsMetadata
		{
			get
			{
				ValidateAttachmentStateInfo();
				return attachmentItemsMetadata;
			}
		}

		public string Author
		{
			get { return author; }
		}

		public Dictionary<long, CommentElement> Children
		{
			get { return children; }
		}

		public string CommentBody
		{
			get { return commentBody; }
		}

		public long CommentId
		{
			get { return commentId; }
		}

		public string CreatedOn
		{
			get { return createdOn; }
		}

		/// <summary>
		/// Returns null instead of throwing for an unknown name; validation runs first so a stale
		/// get-attachments link is not returned.
		/// </summary>
		public RESTLinkElement GetLinkElement(string name)
		{
			ValidateAttachmentStateInfo();
			if (!linkElements.ContainsKey(name))
			{
				return null;
			}
			return linkElements[name];
		}

		public bool HasAttachments
		{
			get
			{
				lock (ca2002RequiresPrivateMemberForInstanceLocking)
				{
					ValidateAttachmentStateInfo();
					return linkElements.ContainsKey(hasAttachmentKeyName);
				}
			}
		}

		public string ObjectId
		{
			get { return objectId; }
		}

		public long ObjectTypeId
		{
			get { return objectTypeId; }
		}

		public long ParentId
		{
			get { return parentId; }
		}

		public CommentPriority Priority
		{
			get { return priority; }
		}

		public string Subject
		{
			get { return subject; }
		}

		#region Overridden Methods

		public override string ToString()
		{
			ValidateAttachmentStateInfo();
			StringBuilder description = new StringBuilder("<CommentElement: ");
			description.AppendFormat("id={0}, parentId={1}, priority={2}, ",
			                         commentId, parentId, priority.ToString());
			description.AppendFormat("objectTypeId={0}, objectId={1}, createdOn={2}, ",
			                         objectTypeId, objectId, createdOn);
			description.AppendFormat("author={0}, replyCount={1}, hasAttachments={2} ",
			                         author, children.Keys.Count, HasAttachments.ToString());
			description.AppendFormat("subject={0}, text={1}>", subject, commentBody);
			return description.ToString();
		}

		#endregion Overridden Methods

		/// <summary>
		/// Keeps the rule that the get-attachments link exists only while at least one attachment
		/// item is stored; it removes the link but never adds it.
		/// </summary>
		private void ValidateAttachmentStateInfo()
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				if (attachmentItemsMetadata.Count == 0 && linkElements.ContainsKey(hasAttachmentKeyName))
					linkElements.Remove(hasAttachmentKeyName);
			}
		}
	}
}
