/*
 * Dual COM interface for an output dataset. It reports where the data is through read-only Server
 * and FileName. It can save the data to a file, write it as a dataset given a server, libref and
 * member, or mail it, and it exposes its publish actions.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("9A917639-D5F4-486D-833A-86DC048311B3")]
	public interface ISASEGOutputData : ISASEGItem
	{
		#region Interface ISASEGOutputData

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		/// <summary>
		/// Server and FileName have getters only, so a script cannot move the dataset through these
		/// properties.
		/// </summary>
		string Server { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string FileName { [return: MarshalAs(UnmanagedType.BStr)] get; }
		ISASEGPublishActions PublishActions { get; }

		void SaveAs([MarshalAs(UnmanagedType.BStr)] string fileName);
		/// <summary>
		/// The target is given as three separate BSTR arguments, server, libref and member, rather
		/// than as one combined name.
		/// </summary>
		void SaveAsDataset(
			[MarshalAs(UnmanagedType.BStr)] string server,
			[MarshalAs(UnmanagedType.BStr)] string libref,
			[MarshalAs(UnmanagedType.BStr)] string member);
		/// <summary>
		/// The signature matches SendMail on ISASEGLog: the two lists are SAFEARRAYs of VARIANT,
		/// and the other arguments are BSTRs.
		/// </summary>
		void SendMail(
			[MarshalAs(UnmanagedType.BStr)] string  profile,
			[MarshalAs(UnmanagedType.BStr)] string  password,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] toList,
			[In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType=VarEnum.VT_VARIANT)] object[] copyList,
			[MarshalAs(UnmanagedType.BStr)] string  subject,
			[MarshalAs(UnmanagedType.BStr)] string  text);
		#endregion // Interface ISASEGOutputData
	}
}
