/*
 * Dual COM interface for a report item. A script can set its Style, save it to a file, mail it and
 * read its notes.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("017C2932-2158-43A2-B966-586EAAFAD418")]
	public interface ISASEGReport : ISASEGItem
	{
		#region Interface ISASEGReport

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		/// <summary>
		/// Style is read and written as a BSTR.
		/// </summary>
		string Style { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)] set; }

		void SaveAs([MarshalAs(UnmanagedType.BStr)] string fileName);
		/// <summary>
		/// The two recipient lists are SAFEARRAYs of VARIANT, as on ISASEGLog.SendMail.
		/// </summary>
		void SendMail(
			[MarshalAs(UnmanagedType.BStr)] string  profile,
			[MarshalAs(UnmanagedType.BStr)] string  password,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] toList,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] copyList,
			[MarshalAs(UnmanagedType.BStr)] string  subject,
			[MarshalAs(UnmanagedType.BStr)] string  text);
		/// <summary>
		/// Notes is declared after the methods. In a dual interface the declaration order fixes the
		/// vtable slots, so moving it breaks early-bound clients.
		/// </summary>
		ISASEGNotes Notes { get; }

		#endregion // Interface ISASEGReport
	}
}
