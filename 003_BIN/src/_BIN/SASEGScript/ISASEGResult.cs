/*
 * Dual COM interface for one result. It exposes its style, its output format and its publish
 * actions, and delivers the result through SaveAs and SendMail.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[Guid("85157FD4-A58F-4BAB-9514-2A56FE0B1DCD")]
	[ComVisible(true)]
	public interface ISASEGResult : ISASEGItem
	{
		#region Interface ISASEGResult

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		string Style { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// Format is read-only and returned as a plain int; Style is the only result property a
		/// script can change.
		/// </summary>
		int Format { get; }
		ISASEGPublishActions PublishActions { get; }

		void SaveAs([MarshalAs(UnmanagedType.BStr)] string fileName);
		/// <summary>
		/// The signature matches SendMail on ISASEGLog, so the same calling code works for both.
		/// </summary>
		void SendMail(
			[MarshalAs(UnmanagedType.BStr)] string  profile,
			[MarshalAs(UnmanagedType.BStr)] string  password,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] toList,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] copyList,
			[MarshalAs(UnmanagedType.BStr)] string  subject,
			[MarshalAs(UnmanagedType.BStr)] string  text);
		#endregion // Interface ISASEGResult
	}
}
