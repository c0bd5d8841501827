/*
 * Dual COM interface for an item's log. A script can read its text, save it to a file, or send it
 * by mail.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[ComVisible(true)]
	[Guid("795C317B-5970-4F4B-A918-CA8837A16C60")]
	public interface ISASEGLog : ISASEGItem
	{
		#region Interface ISASEGLog

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		/// <summary>
		/// Text has only a getter, so the log's content is read-only from COM.
		/// </summary>
		string Text { [return: MarshalAs(UnmanagedType.BStr)] get; }

		/// <summary>
		/// toList and copyList are marshaled as SAFEARRAYs of VARIANT, so a script array passes
		/// straight through. The other four arguments are BSTR strings.
		/// </summary>
		void SendMail(
			[MarshalAs(UnmanagedType.BStr)] string  profile,
			[MarshalAs(UnmanagedType.BStr)] string  password,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] toList,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] copyList,
			[MarshalAs(UnmanagedType.BStr)] string  subject,
			[MarshalAs(UnmanagedType.BStr)] string  text);
		void SaveAs([MarshalAs(UnmanagedType.BStr)] string fileName);
		#endregion // Interface ISASEGLog
	}
}
