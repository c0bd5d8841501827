/*
 * Dual COM interface for a file item, carrying a name, a kind and notes.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[ComVisible(true),	Guid("FC96EBE2-6896-4D93-BEAD-36232F8CFA6A")]
	public interface ISASEGFile : ISASEGItem
	{
		#region Interface ISASEGFile

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		/// <summary>
		/// FileName has only a getter, so unlike Name it cannot be changed from COM.
		/// </summary>
		string FileName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		#endregion // Interface ISASEGFile
		}
	}
