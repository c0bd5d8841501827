/*
 * Common base for directory model objects, holding name, display name, description, ID, read-only
 * flag, parent and broker. It can fill these from an XML element whose child elements name the
 * fields, and subclass constructors then reuse the loaded m_XML for their own fields. FullName
 * walks the parent chain up to a root node to build a path.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Globalization;
using GARRETRA.EC.Directory.Metadata;

namespace GARRETRA.EC.Directory.Model
{
	public abstract class Base
	{
		public enum eNodeType { Leaf = 0, Branch = 1, Tree = 2, Root = 3 }

		public enum eOrigin { Unknown = 0x00000000, Metadata = 0x00000001, Live = 0x00000002, All = 0x000000ff };

		internal string m_Name;
		internal string m_OriginalName;
		internal string m_DisplayName;
		internal string m_Description;
		internal string m_CollectionName;
		internal bool m_fIgnoreCase = true;

		internal string m_ID;

		internal bool m_fReadOnly;

		internal XmlDocument m_XML;
		internal Broker m_Broker;
		internal Base m_Parent;
		internal eNodeType m_NodeType;

		protected Base() { }

		protected Base(string name, Broker broker, eNodeType nodeType)
		{
			m_Name = name;
			m_Broker = broker;
			m_NodeType = nodeType;
		}

		protected Base(string name, string displayName, Base parent, eNodeType nodeType)
		{
			m_Name = name;
			m_OriginalName = name;
			m_DisplayName = displayName;
			m_Parent = parent;
			// The parent must be non-null; the broker is inherited from it and the collection name
			// derives from the runtime class name.
			m_Broker = parent.Broker;
			m_CollectionName = Util.ClassNameToCollectionName(GetType().Name);
			m_NodeType = nodeType;
		}

		/// <summary>
		/// Chaining sets parent, broker and collection name first; fields then come from the
		/// children of the document's last top-level node.
		/// </summary>
		protected Base(string xml, Base parent, eNodeType nodeType)
			: this(null, null, parent, nodeType)
		{
			try
			{
				m_XML = new XmlDocument();
				m_XML.LoadXml(xml);

				XmlNodeList fields = m_XML.LastChild.ChildNodes;

				foreach (XmlNode node in fields)
				{
					switch (node.Name)
					{
						case "Name":
							// Name and ID are read without a null check, so an empty element
							// throws and is wrapped as an XMLParse error.
							m_Name = node.FirstChild.Value;
							m_OriginalName = m_Name;
							break;

						case "ID":
							m_ID = node.FirstChild.Value;
							break;

						case "DisplayName":
							// Empty DisplayName or Description elements are skipped, leaving the
							// field null.
							if (node.FirstChild == null)
								continue;

							m_DisplayName = node.FirstChild.Value;
							break;

						case "Description":
							if (node.FirstChild == null)
								continue;

							m_Description = node.FirstChild.Value;
							break;

						case "ReadOnly":
							if (node.FirstChild != null)
								m_fReadOnly = Convert.ToBoolean(node.FirstChild.Value, CultureInfo.InvariantCulture);
							break;
					}
				}
			}
			catch (Exception x)
			{
				SDSException e = new SDSException(eErrorCode.XMLParse, x);
				e.Data["xml"] = xml;
				throw e;
			}

			// DisplayName falls back to Name when missing or empty.
			if (m_DisplayName == null)
				m_DisplayName = m_Name;
		}

		public virtual Collection GetDeferredCollection(Type type)
		{ return null; }

		public virtual void Update()
		{ }

		public virtual string ToXML()
		{ return null; }

		public static bool IsValidName(string name)
		{
			// Rejects names containing path or wildcard characters; a null name throws.
			return (name.IndexOfAny(new char[] {'\\', '/', ':', '*', '?', '\"', '<', '>', '|'}) == -1);
		}

		public virtual void Refresh()
		{ }

		public string Name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public string DisplayName
		{
			get { return m_DisplayName; }
		}

		public string Description
		{
			get { return m_Description; }
			set { m_Description = value; }
		}

		public string FullName
		{
			get
			{
				if (m_Parent.NodeType == eNodeType.Root)
					return string.Format(CultureInfo.InvariantCulture, "SDS://{0}/{1}", m_CollectionName, m_Name);
				return string.Format(CultureInfo.InvariantCulture, "{0}/{1}/{2}", m_Parent.FullName, m_CollectionName, m_Name);
			}
		}

		public bool IgnoreCase
		{
			get { return m_fIgnoreCase; }
		}
		
		public Base Parent
		{
			get { return m_Parent; }
		}

		public Broker Broker
		{
			get { return m_Broker; }
			internal set { m_Broker = value; }
		}

		public eNodeType NodeType
		{
			get { return m_NodeType; }
		}

		public string ID
		{
			get { return m_ID; }
		}

		public bool ReadOnly
		{
			get { return m_fReadOnly; }
		}
	}
}
