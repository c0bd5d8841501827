/*
 * Dual COM interface for a container item, reached through ISASEGProject.ContainerCollection. Its
 * children are read through Items, next to the container's own Name and Type.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[Guid("9A86D265-5690-4023-8926-FBE3BBEA4B9D")]
	[ComVisible(true)]
	public interface ISASEGContainerCollection : ISASEGItem
	{
		#region Interface ISASEGContainerCollection

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;		[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }

		ISASEGProjectItems Items { get; }

		#endregion // Interface ISASEGContainerCollection
	}
}
