/*
 * Dual COM interface for a publish action. Server, title, abstract and expiration date are all
 * settable; the action also exposes a log, and Run executes it.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("44934984-F89C-4A0C-BF56-8920050DFA80")]
	public interface ISASEGPublishAction : ISASEGItem
	{
		#region Interface ISASEGPublishAction

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		ISASEGLog Log { get; }
		/// <summary>
		/// GARRETRAServer, Title and Abstract are each marshaled as BSTR in both directions.
		/// </summary>
		string GARRETRAServer { [return: MarshalAs(UnmanagedType.BStr)] get; [param:MarshalAs(UnmanagedType.BStr)] set; }
		string Title { [return: MarshalAs(UnmanagedType.BStr)] get; [param:MarshalAs(UnmanagedType.BStr)] set; }
		string Abstract { [return: MarshalAs(UnmanagedType.BStr)] get; [param:MarshalAs(UnmanagedType.BStr)] set; }
		/// <summary>
		/// ExpirationDate has no MarshalAs, so it uses the default DateTime marshaling, an OLE DATE
		/// value.
		/// </summary>
		DateTime ExpirationDate { get; set; }

		void Run();

		#endregion // Interface ISASEGPublishAction
	}
}
