/*
 * Base COM interface for the project item interfaces. It gives a settable Name and a read-only
 * integer Type.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[ComVisible(true)]
	[Guid("59C3437C-BA71-44A4-905F-AC728A610853")]
	public interface ISASEGItem
	{
		#region Interface ISASEGItem

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;  [param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }

		#endregion // Interface ISASEGItem
	}
}
