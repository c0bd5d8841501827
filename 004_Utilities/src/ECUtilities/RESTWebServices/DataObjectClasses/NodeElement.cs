/*
 * Represents one navigation node read from an XML element, with its child nodes fetched on demand.
 * The constructor copies descendant values and links into fields, then marks the children as
 * already loaded when the node has no children link. GetChildren and GetNumberOfChildren load the
 * children once through the session's NavigationWebService, under a per-instance lock. SetChildren
 * stores a list and passes its session to each child, so those children can later load their own
 * children without a session argument.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GARRETRA.EC.Utilities.WIPRestServices.GARRETRAEnterpriseServices;
using System.Globalization;

#endregion

namespace GARRETRA.EC.Utilities.WIPRestServices.DataObjectClasses
{
	public class NodeElement
	{
		#region Private Data Members

		/// <summary>
		/// Shared lock target for every lock in this class; it guards the children, the loaded flag
		/// and the session.
		/// </summary>
		private NonMarshalByRefObjectInstanceLockingTarget ca2002RequiresPrivateMemberForInstanceLocking;

		private RESTfulWIPSession session;

		private List<NodeElement> children;

		private bool childrenHaveBeenLoaded;

		private string createdBy;
		private DateTime creationDate;
		private string description;
		private string nodeId;
		private string internalVersion;
		private Dictionary<string, RESTLinkElement> linkElements;
		private string modifiedBy;
		private DateTime modifiedDate;
		private string name;
		private long objectTypeId;
		private string objectTypeName;
		private string path;

		#endregion Private Data Members

		#region Constructor

		/// <summary>
		/// Descendants() walks the whole subtree, so id, name or link elements nested deeper also
		/// match, and the last one in document order is kept. Only createdBy, description,
		/// modifiedBy and name accept an empty element and then stay null; the others need text.
		/// </summary>
		internal NodeElement(XElement nodeElementXmlElement)
		{
			ca2002RequiresPrivateMemberForInstanceLocking = new NonMarshalByRefObjectInstanceLockingTarget("NodeElement");
			children = new List<NodeElement>();
			linkElements = new Dictionary<string, RESTLinkElement>();
			foreach (XElement xmlElement in nodeElementXmlElement.Descendants())
			{
				switch (xmlElement.Name.LocalName)
				{
					case "createdBy":
						if (xmlElement.FirstNode == null)
							continue;
						createdBy = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "creationDate":
						creationDate = DateTime.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "description":
						if (xmlElement.FirstNode == null)
							continue;
						description = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "id":
						nodeId = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;				
					case "internalVersion":
						internalVersion = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					// Two links with the same name make the dictionary throw ArgumentException.
					case "link":
						RESTLinkElement restLinkElement = new RESTLinkElement(xmlElement);
						linkElements.Add(restLinkElement.Name, restLinkElement);
						break;
					case "modifiedBy":
						if (xmlElement.FirstNode == null)
							continue;
						modifiedBy = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "modifiedDate":
						modifiedDate = DateTime.Parse(xmlElement.FirstNode.ToString(),CultureInfo.InvariantCulture);
						break;
					case "name":
						if (xmlElement.FirstNode == null)
							continue;
						name = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "objectType":
						objectTypeId = long.Parse(xmlElement.FirstNode.ToString(), CultureInfo.InvariantCulture);
						break;
					case "objectTypeName":
						objectTypeName = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
					case "path":
						path = Util.UnescapeXML(xmlElement.FirstNode.ToString());
						break;
				}
			}
			// This must run after the loop, because IsAContainerNode depends on the links just
			// read. A node without a children link counts as loaded with its empty list, so
			// GetNumberOfChildren returns 0 without any session or service call.
			childrenHaveBeenLoaded = !IsAContainerNode;
		}

		#endregion Constructor

		#region Public Properties

		public string CreatedBy
		{
			get { return createdBy; }
		}

		public DateTime CreationDate
		{
			get { return creationDate; }
		}

		public string Description
		{
			get { return description; }
		}

		#endregion Public Properties

		/// <summary>
		/// Called with the lock held. The flag turns true only after the service returns, so a
		/// failed call leaves it false and the next request retries.
		/// </summary>
		private void EnsureChildrenHaveBeenLoaded(RESTfulWIPSession session)
		{
			if (!childrenHaveBeenLoaded)
			{
				session.NavigationWebService.RetrieveChildrenForNavigationNode(this);
				childrenHaveBeenLoaded = true;
			}
		}

		public string InternalVersion
		{
			get { return internalVersion; }
		}

		/// <summary>
		/// The argument overrides the stored session. For an unloaded container with neither
		/// session set, the service call on null throws. The list returned is the live field, so
		/// changes the caller makes show up in later calls.
		/// </summary>
		public List<NodeElement> GetChildren(RESTfulWIPSession session = null)
		{
			List<NodeElement> children;

			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				EnsureChildrenHaveBeenLoaded((session != null) ? session : this.session);
				children = this.children;
			}

			return children;
		}

		/// <summary>
		/// Returns null when no link has this name; the key match is case-sensitive.
		/// </summary>
		public RESTLinkElement GetLinkElement(string name)
		{
			if (!linkElements.ContainsKey(name))
			{
				return null;
			}
			return linkElements[name];
		}

		/// <summary>
		/// Runs the same one-time load as GetChildren and then counts; for example, a container
		/// whose load yields four children returns 4.
		/// </summary>
		public long GetNumberOfChildren(RESTfulWIPSession session = null)
		{
			long numberOfChildren;

			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				EnsureChildrenHaveBeenLoaded((session != null) ? session : this.session);
				numberOfChildren = children.LongCount();
			}

			return numberOfChildren;
		}

		public bool IsAContainerNode
		{
			get { return linkElements.ContainsKey("children"); }
		}

		public string ModifiedBy
		{
			get { return modifiedBy; }
		}

		public DateTime ModifiedDate
		{
			get { return modifiedDate; }
		}

		public string Name
		{
			get { return name; }
		}

		public string NodeId
		{
			get { return nodeId; }
		}

		public long ObjectTypeId
		{
			get { return objectTypeId; }
		}

		public string ObjectTypeName
		{
			get { return objectTypeName; }
		}

		public string Path
		{
			get { return path; }
		}

		internal RESTfulWIPSession Session
		{
			get
			{
				RESTfulWIPSession session;

				lock (ca2002RequiresPrivateMemberForInstanceLocking)
					session = this.session;

				return session;
			}
			set
			{
				lock (ca2002RequiresPrivateMemberForInstanceLocking)
					this.session = value;
			}
		}

		/// <summary>
		/// Each child gets the session here, which lets a later GetChildren() on that child, called
		/// with no argument, reach the service. A null list throws before the flag is set.
		/// </summary>
		internal void SetChildren(List<NodeElement> children, RESTfulWIPSession session)
		{
			lock (ca2002RequiresPrivateMemberForInstanceLocking)
			{
				this.children = children;
				foreach (NodeElement child in children)
				{
					// The Session setter takes the child's own lock, not this node's.
					child.Session = session;
				}
				childrenHaveBeenLoaded = true;
			}
		}

		#region Overridden Methods

		public override string ToString()
		{
			// A non-container shows 0, while a container not yet loaded shows ??. ToString never
			// triggers a load.
			string childCount = childrenHaveBeenLoaded ? children.LongCount().ToString() : "??";
			StringBuilder description = new StringBuilder("<NodeElement: ");
			description.AppendFormat("id={0}, name={1}, path={2}, ",
			                         nodeId, name, path);
			description.AppendFormat("objectTypeId={0}, objectTypeName={1}, creationDate={2}, ",
			                         objectTypeId, objectTypeName, creationDate);
			description.AppendFormat("createdBy={0}, modifiedDate={1}, modifiedBy={2}, ",
			                         createdBy, modifiedDate, modifiedBy);
			description.AppendFormat("internalVersion={0}, childrenCount={1}, description={2}>",
			                         internalVersion, childCount, this.description);
			return description.ToString();
		}

		#endregion Overridden Methods
	}
}
