/*
 * Dual COM interface for a code item. It gives the item's name and kind, plus the notes, tasks,
 * output datasets, log, task code and publish actions that belong to it.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[Guid("5732FF39-DE2C-4970-8554-AFDC84E47B6F")]
	[ComVisible(true)]
	public interface ISASEGCode : ISASEGItem
	{
		#region Interface ISASEGCode

		/// <summary>
		/// Name and Type are declared again from ISASEGItem because a COM client sees only the
		/// members declared on this interface itself.
		/// </summary>
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }

		ISASEGTasks Tasks { get; }  

		ISASEGOutputDatasets OutputDatasets { get; }  
		ISASEGLog Log { get; }
		ISASEGTaskCode TaskCode { get; }
		ISASEGPublishActions PublishActions { get; }
        
		#endregion //Interface ISASEGCode
	}
}
