/*
 * Dual COM interface for a note item. Unlike ISASEGLog, its Text has a setter, so scripts can
 * rewrite the note's content.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[ComVisible(true)]
	[Guid("6F4C83A9-29E5-4AAD-A95D-B33C6572D338")]
	public interface ISASEGNote : ISASEGItem
	{
		#region Interface ISASEGNote

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		string Text { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
        
		#endregion // Interface ISASEGNote
	}
}
