/*
 * Dispatch-only COM interface for a group of code items, reached through
 * ISASEGProject.CodeCollection. Items returns the members of the group, while Name and Type
 * describe the group itself.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    
	/// <summary>
	/// InterfaceIsIDispatch means clients reach these members late-bound, by name, rather than
	/// through vtable slots.
	/// </summary>
	[Guid("7A83E9C3-1512-4608-AD93-256C7919414C")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISASEGCodeCollection : ISASEGItem
	{
		#region Interface ISASEGCodeCollection
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;	[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		ISASEGProjectItems Items { get; }
		#endregion // Interface ISASEGCodeCollection
	}
}
