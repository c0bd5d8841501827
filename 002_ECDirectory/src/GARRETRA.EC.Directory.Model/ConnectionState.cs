/*
 * Stores one connection status, starting at None, behind a property that accepts any value without
 * checks.
 */
namespace GARRETRA.EC.Directory.Model
{
	public class ConnectionState
	{
		public enum eConnectStatus { None, Pending, Initialize, Canceled, Connected };

		/// <summary>
		/// Volatile makes each write visible to other threads, but a read followed by a write is
		/// not atomic.
		/// </summary>
		internal volatile eConnectStatus m_ConnectStatus = eConnectStatus.None;

		public ConnectionState() { }

		public eConnectStatus ConnectStatus { get { return m_ConnectStatus; } set { m_ConnectStatus = value; } }
	}
}
