/*
 * Remotable transfer object for a server model item, adding its HostName to the three fields Base
 * copies.
 */
using GARRETRA.EC.Utilities.RMP;
namespace GARRETRA.EC.Directory
{
	namespace TransferObjects
	{
		[Remotable]
		public class WorkspaceServer : Base
		{
			internal WorkspaceServer() { }

			internal WorkspaceServer(Model.Server server)
				: base(server)
			{
				HostName = server.HostName;
			}

			[Callable]
			public string HostName
			{
				get;
				internal set;
			}
		}
	}
}
