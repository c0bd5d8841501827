/*
 * Dispatch-only COM interface for the group of document-builder items returned by
 * ISASEGProject.DocumentBuilderCollection. Items lists the members, and Name and Type describe the
 * group.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISASEGDocumentBuilderCollection : ISASEGItem
	{
		#region Interface ISASEGDocumentBuilderCollection
		
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;	[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		
		ISASEGProjectItems Items { get; }
		
		#endregion //Interface ISASEGDocumentBuilderCollection
	}
}
