/*
 * A Share-type message that adds a command telling the receiver how to treat the shared content.
 */
namespace GARRETRA.EC.Utilities.RMP
{
	[Remotable]
	public class ShareMessage : Message
	{
		[Remotable]
		public enum eCommand
		{
			Accept,
			Close,
			Edit,
			Request,
			Update,
		}

		private eCommand m_Command;

		public ShareMessage()
		{
		}

		/// <summary>
		/// The optional content becomes the base payload, and the message type is always Share.
		/// </summary>
		public ShareMessage(string sender, eCommand cmd, string content = null)
			: base(Message.eType.Share, sender, content)
		{
			m_Command = cmd;
		}

		[Callable]
		public eCommand Command
		{
			get { return m_Command; }
			internal set { m_Command = value; }
		}
	}
}
