/*
 * Dual COM interface for a cube item. It has the same members, in the same order, as ISASEGCode:
 * notes, tasks, output datasets, log, task code and publish actions.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("B51720F9-8B05-4BF5-9E93-A2226C803079")]
	public interface ISASEGCube : ISASEGItem
	{
		#region Interface ISASEGCube

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; 	[param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }

		ISASEGTasks Tasks { get; }

		ISASEGOutputDatasets OutputDatasets { get; }  
		ISASEGLog Log { get; }
		ISASEGTaskCode TaskCode { get; }
		ISASEGPublishActions PublishActions { get; }

		#endregion // Interface ISASEGCube
	}
}
