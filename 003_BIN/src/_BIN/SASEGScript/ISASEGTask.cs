/*
 * Dual COM interface for a task item. It exposes notes, results, output datasets, publish actions,
 * log and task code, plus switches for output kinds, style strings, and Run.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("A0ADED82-045B-48F6-9F5B-27F1319607E7")]
	public interface ISASEGTask : ISASEGItem
	{
		#region Interface ISASEGTask

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		ISASEGResults Results { get; }  
		ISASEGOutputDatasets OutputDatasets { get; }  
		ISASEGPublishActions PublishActions { get; }
		ISASEGLog Log { get; }
		ISASEGTaskCode TaskCode { get; }
		bool UseApplicationOptions { get; set; }
		/// <summary>
		/// GenHTML, GenRTF, GenPDF and GenGarretraReport each have a matching style string below;
		/// GenListing has none.
		/// </summary>
		bool GenHTML { get; set; }
		bool GenRTF { get; set; }
	    bool GenPDF { get; set; }
		bool GenListing { get; set; }
		bool GenGarretraReport { get; set; }
		/// <summary>
		/// GraphImageFormat and the four style properties are marshaled as BSTR in both directions.
		/// </summary>
		string GraphImageFormat { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
		string PDFODSStyle { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
		string RTFODSStyle { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
		string HTMLODSStyle { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
        string GarretraReportStyle { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
				
		/// <summary>
		/// In a dual interface the declaration order fixes the vtable slots, so new members go
		/// after Run rather than between existing ones.
		/// </summary>
		void Run();

		#endregion // Interface ISASEGTask
	}
}
