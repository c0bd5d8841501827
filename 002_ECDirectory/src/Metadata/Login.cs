/*
 * Holds one login credential (ID, user id, password, auth domain and optional group), either
 * parsed from metadata XML or created empty for a prompt, and serializes it back to XML. The class
 * tracks an edit state and an origin beside the values. Changing Userid or Password turns an
 * Existing login into Modified, and Allowed derives the permitted operations from the group and
 * auth domain. ToXML does not write Group.
 */
using System;
using System.Xml;
using System.Security;
using System.IO;
using System.Globalization;

namespace GARRETRA.EC.Directory.Metadata
{
	public class Login
	{
		/// <summary>
		/// Bit flags, so operations combine with "|": All is 1|2|4 = 7.
		/// </summary>
		[Flags]
		public enum eOperations
		{
			None = 0,
			Create = 1 << 0,
			Delete = 1 << 1,
			Update = 1 << 2,
			All = Create | Delete | Update
		}

		public enum eOrigin
		{
			Metadata,
			Prompt,
			Unknown
		}
		public enum eState
		{
			New,
			Existing,
			Modified,
			Deleted,
			Canceled
		}

		public enum eResult
		{
			None,
			Success,
			Failure
		}
		private const string c_DefaultAuth = "DEFAULTAUTH";

		private string m_ID;
		private string m_Userid;
		private string m_Password;
		private string m_Group;
		private string m_AuthDomain;
		private eState m_Status;
		private eResult m_Result;
		private eOrigin m_Origin = eOrigin.Unknown;
		private bool m_fPrompt;

		internal Login()
		{
			m_Status = eState.New;
		}

		internal Login(string authDomain, eState status)
		{
			m_AuthDomain = authDomain;
			m_Status = status;
			m_Origin = eOrigin.Prompt;
		}

		/// <summary>
		/// Treats the document's last child as the record and reads its child elements by name,
		/// ignoring unknown names and elements with no text child. Any exception, including
		/// malformed XML, is rethrown as a MetadataException carrying the input string in
		/// Data["xmlStr"].
		/// </summary>
		internal Login(string xmlStr)
		{
			m_Status = eState.Existing;
			m_Origin = eOrigin.Metadata;

			XmlDocument xml;
			XmlNodeList fields;

			try
			{
				xml = new XmlDocument();
				xml.LoadXml(xmlStr);

				fields = xml.LastChild.ChildNodes;
				foreach (XmlNode node in fields)
				{
					switch(node.Name)
					{
						case "Userid":
							if (node.FirstChild == null)
								continue;
							m_Userid = node.FirstChild.Value;
							break;

						case "Password":
							if (node.FirstChild == null)
								continue;
							m_Password = node.FirstChild.Value;
							break;

						case "AuthDomain":
							if (node.FirstChild == null)
								continue;
							m_AuthDomain = node.FirstChild.Value;
							break;

						case "ID":
							if (node.FirstChild == null)
								continue;
							m_ID = node.FirstChild.Value;
							break;

						case "Group":
							if(node.FirstChild != null)
								m_Group = node.FirstChild.Value;
							break;
					}
				}
			}
			catch(Exception x)
			{
				MetadataException e = new MetadataException(eErrorCode.XMLParse, "Error parsing XML", x);
				e.Data["xmlStr"] = xmlStr;
				throw e;
			}
		}

		/// <summary>
		/// Writes the fields as child elements of a LOGIN element; the StringWriter uses the
		/// invariant culture.
		/// </summary>
		internal string ToXML()
		{
			StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
			XmlTextWriter xtw = new XmlTextWriter(sw);

			xtw.WriteStartDocument();
			xtw.WriteStartElement("LOGIN");
			xtw.WriteElementString("ID", m_ID);
			xtw.WriteElementString("AuthDomain", m_AuthDomain);
			xtw.WriteElementString("Userid", m_Userid);
			xtw.WriteElementString("Password", m_Password);
			xtw.WriteEndElement();
			xtw.WriteEndDocument();

			return sw.ToString();
		}
		
		public string Userid
		{
			get { return m_Userid;}
			set
			{
				m_Userid = value;
				// Only Existing moves to Modified: a New login stays New and still needs creating,
				// and Deleted or Canceled are left as they are.
				m_Status = (m_Status == eState.Existing ? eState.Modified : m_Status);
			}
		}

		public string Password
		{
			get { return m_Password;}
			set
			{
				m_Password = value;
				m_Status = (m_Status == eState.Existing ? eState.Modified : m_Status);
			}
		}

		public string AuthDomain
		{
			get { return m_AuthDomain;}
		}

		public eState Status
		{
			get { return m_Status;}
			set { m_Status = value;}
		}

		public eOperations Allowed
		{
			get
			{
				// Create and Update are granted only when there is no group and the auth domain is
				// null or not DEFAULTAUTH in any casing. For example, a null group with domain
				// "DefaultAuth" upper-cases to DEFAULTAUTH and yields None. Delete is never
				// granted.
				if (m_Group == null && (m_AuthDomain == null || m_AuthDomain.ToUpperInvariant() != c_DefaultAuth))
					return eOperations.Create | eOperations.Update;
				return eOperations.None;
			}
		}
		
		public eResult Result
		{
			get { return m_Result; }
			set { m_Result = value; }
		}

		public eOrigin Origin
		{
			get { return m_Origin; }
		}

		public bool PromptRequired
		{
			get { return m_fPrompt;}
			// Setting true forces the origin to Prompt, while false leaves the origin unchanged.
			set
			{
				m_fPrompt = value;
				if (value) 
					m_Origin = eOrigin.Prompt;
			}
		}
	}
}
