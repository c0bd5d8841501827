/*
 * Dual COM interface exposing only the name, kind and notes of an IntrNetApp item, with no tasks,
 * log or Run.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[Guid("F4B115F3-8987-4440-85E3-B67210DAD840")]
	[ComVisible(true)]
	public interface ISASEGIntrNetApp : ISASEGItem
	{
		#region Interface ISASEGIntrNetApp

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;  [param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
        
		#endregion //Interface ISASEGIntrNetApp
	}
}
