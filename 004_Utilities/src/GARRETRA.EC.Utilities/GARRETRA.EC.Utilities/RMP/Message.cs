/*
 * Event data carrying a message type, sender, payload and optional state, with conversion to and
 * from XML. ToXML writes the type as an attribute and Sender and Payload as elements, and the
 * XElement constructor reads that same shape back. State is not written.
 */
using System;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace GARRETRA.EC.Utilities.RMP
{
	[Remotable]
	public class Message : EventArgs
	{
		[Remotable]
		public enum eType
		{
			Expiration,
			Event,
			Share,
			System,
			User,
		}

		private eType m_Type;
		private object m_Payload;
		private string m_Sender;
		private string m_State;

		public Message()
		{
		}

		/// <summary>
		/// Create an instance from XML.
		/// </summary>
		/// <param name="e"></param>
		public Message(XElement e)
		{
			// The type name is parsed case-insensitively, and an unknown name throws
			// ArgumentException.
			m_Type = (eType)Enum.Parse(typeof(eType), e.Attribute("type").Value, true);
			m_Sender = e.Element("Sender").Value;
			m_Payload = e.Element("Payload").Value;
		}

		public Message(eType type, string sender, object payload, string state = null)
		{
			m_Type = type;
			m_Sender = sender;
			m_Payload = payload;
			m_State = state;
		}

		public XElement ToXML()
		{
			// The payload is stored as element content, so a message read back from this XML holds
			// its text rather than the original object.
			return new XElement ("Message",
				new XAttribute("type", m_Type),
				new XElement("Sender", Sender),
				new XElement("Payload", Payload)
			);			
		}

		[Callable]
		public eType MessageType
		{
			get { return m_Type; }
			internal set { m_Type = value; }
		}
		
		[Callable]
		public string Sender
		{
			get { return m_Sender; }
			internal set { m_Sender = value; }
		}
		
		[Callable]
		public object Payload
		{
			get { return m_Payload; }
			internal set { m_Payload = value; }
		}

		[Callable]
		public string State
		{
			get { return m_State; }
			internal set { m_State = value; }
		}
	}
}
