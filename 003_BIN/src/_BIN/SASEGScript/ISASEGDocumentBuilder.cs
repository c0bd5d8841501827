	/*
	 * Dispatch-only COM interface for a document-builder item. Next to its notes, tasks, publish
	 * actions and log, it exposes its Results as an ISASEGResults collection, and it has no
	 * TaskCode.
	 */
	namespace GARRETRA.EG.Scripting
	{
	using System;
	using System.Runtime.InteropServices;

	[Guid("EF3D7F88-87E2-457C-8F26-65A7A7A6C687")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISASEGDocumentBuilder : ISASEGItem
	{
		#region Interface ISASEGDocumentBuilder
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		ISASEGTasks Tasks { get; }  
		ISASEGResults Results { get; }  
		ISASEGPublishActions PublishActions { get; }  
		ISASEGLog Log { get; }
		#endregion//Interface ISASEGDocumentBuilder
	}
}
