/*
 * Dispatch-only COM interface for a data item. It gives the item's notes, tasks, publish actions,
 * log and task code; unlike ISASEGCode, it has no OutputDatasets.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    
	[Guid("0152C021-E038-4338-8061-693061067F4F")]
	[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ISASEGData : ISASEGItem
	{
		#region Interface ISASEGData

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		ISASEGTasks Tasks { get; }  
		ISASEGPublishActions PublishActions { get; }  
		ISASEGLog Log { get; }
		ISASEGTaskCode TaskCode { get; }

		#endregion //Interface ISASEGData
	}
}
