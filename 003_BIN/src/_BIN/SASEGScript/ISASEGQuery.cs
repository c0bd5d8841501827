/*
 * Dual COM interface for a query item. Besides the usual notes, tasks, output datasets, log, task
 * code and publish actions, it sets row limits and the output table. It checks itself with
 * Validate and executes with Run.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("BA5B28B8-B49D-4E4F-8B18-CBE16B05FBE5")]
	public interface ISASEGQuery : ISASEGItem
	{
		#region Interface ISASEGQuery

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		ISASEGTasks Tasks { get; }  
		ISASEGOutputDatasets OutputDatasets { get; }  
		ISASEGLog Log { get; }
		ISASEGTaskCode TaskCode { get; }
		ISASEGPublishActions PublishActions { get; }
		/// <summary>
		/// Each Enabled flag pairs with the int declared after it: QueryInObsEnabled with
		/// QueryInObs, and QueryOutObsEnabled with QueryOutObs.
		/// </summary>
		bool QueryInObsEnabled { get; set; }
		int QueryInObs { get; set; }
		bool QueryOutObsEnabled { get; set; }
		int QueryOutObs { get; set; }
		/// <summary>
		/// The output table type and name are free strings marshaled as BSTRs; the interface does
		/// not restrict their values.
		/// </summary>
		string QueryOutputTableType { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
		string QueryOutputTableName { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }

		/// <summary>
		/// Returns a bool and hands text back through the out parameter log, which is marshaled as
		/// a BSTR.
		/// </summary>
		bool Validate([MarshalAs(UnmanagedType.BStr)] out string  log);
		void Run();

		#endregion // Interface ISASEGQuery
	}
}
