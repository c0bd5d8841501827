/*
 * Dual COM interface for a task's code text. The text is read-only and can be saved to a file or
 * sent by mail.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("1DDD8357-E48F-4D6B-8341-1662DA0EFFCF")]
	public interface ISASEGTaskCode : ISASEGItem
	{
		#region Interface ISASEGTaskCode

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
	    /// <summary>
	    /// Text has only a getter, so scripts cannot replace the code through this interface.
	    /// </summary>
	    string Text { [return: MarshalAs(UnmanagedType.BStr)] get; }

		void SaveAs([MarshalAs(UnmanagedType.BStr)] string fileName);
		/// <summary>
		/// Same mail signature as on ISASEGLog: the two lists are SAFEARRAYs of VARIANT, and the
		/// other arguments are BSTRs.
		/// </summary>
		void SendMail(
			[MarshalAs(UnmanagedType.BStr)] string  profile,
			[MarshalAs(UnmanagedType.BStr)] string  password,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] toList,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] copyList,
			[MarshalAs(UnmanagedType.BStr)] string  subject,
			[MarshalAs(UnmanagedType.BStr)] string  text);
		#endregion // Interface ISASEGTaskCode
	}
}
