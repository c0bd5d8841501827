/*
 * A User-type message from a named sender that can carry one attachment string, marked as either a
 * link or text.
 */
namespace GARRETRA.EC.Utilities.RMP
{
	[Remotable]
	public class UserMessage : Message
	{
		[Remotable]
		public enum eAttachmentType
		{
			Link,
			Text,
		}

		private string m_Attachment;
		private eAttachmentType m_AttachmentType;

		public UserMessage()
		{
		}

		/// <summary>
		/// The attachment defaults to null and its type to Text. The base message type is always
		/// User.
		/// </summary>
		public UserMessage(string sender, object payload, string attachment = null, eAttachmentType type = eAttachmentType.Text)
			: base(Message.eType.User, sender, payload)
		{
			m_Attachment = attachment;
			m_AttachmentType = type;
		}

		[Callable]
		public eAttachmentType AttachmentType
		{
			get { return m_AttachmentType; }
			internal set { m_AttachmentType = value; }
		}
		
		[Callable]
		public string Attachment
		{
			get { return m_Attachment; }
			internal set { m_Attachment = value; }
		}
	}
}
