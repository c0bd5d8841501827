/*
 * Dual COM interface for an information map item. It offers name, kind, notes, tasks and a
 * read-only FileName, which is the shape of ISASEGFile with Tasks added.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[Guid("5D2E866F-3F61-4BA5-AADF-BB0A253F405D")]
	[ComVisible(true)]
	public interface ISASEGInformationMap : ISASEGItem
	{
		#region Interface ISASEGInformationMap

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;  [param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		ISASEGTasks Tasks { get; }  
		string FileName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		#endregion //Interface ISASEGInformationMap
	}
}
