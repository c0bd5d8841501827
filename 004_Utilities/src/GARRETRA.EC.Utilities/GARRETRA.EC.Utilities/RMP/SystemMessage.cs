/*
 * A System-type message whose sender is fixed as "system", with a reason such as logon or logoff
 * added.
 */
namespace GARRETRA.EC.Utilities.RMP
{
	[Remotable]
	public class SystemMessage : Message
	{
		[Remotable]
		public enum eReason
		{
			Logoff,
			Logon,
			Moved,
			Warning,
		}

		private eReason m_Reason;

		/// <summary>
		/// Leaves Reason at its default value, Logoff.
		/// </summary>
		public SystemMessage()
		{
		}

		public SystemMessage (eReason reason, object payload)
			: base(Message.eType.System, "system", payload)
		{
			m_Reason = reason;
		}

		[Callable]
		public eReason Reason
		{
			get { return m_Reason; }
			internal set { m_Reason = value; }
		}
	}
}
