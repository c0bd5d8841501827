/*
 * Dispatch-only COM interface for the group of data items returned by
 * ISASEGProject.DataCollection. Items lists the members, and Name and Type describe the group.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    
	[Guid("06056A2E-6669-4FE2-A9C9-ECDE7A332652")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISASEGDataCollection : ISASEGItem
	{
		#region Interface ISASEGDataCollection

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGProjectItems Items { get; }

		#endregion //Interface ISASEGDataCollection
	}
}
