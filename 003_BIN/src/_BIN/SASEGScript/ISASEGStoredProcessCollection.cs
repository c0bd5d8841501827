/*
 * Enumerable COM collection of ISASEGStoredProcess items, returned by
 * ISASEGProject.StoredProcessCollection. Count gives its size, and GetEnumerator at DispId -4 lets
 * scripts use For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[Guid("E79248DC-98BD-45B9-B381-C9DACCC7AE1F")]
	[ComVisible(true)]
	public interface ISASEGStoredProcessCollection : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes the indexer the default member, so procs(i) returns one
        /// ISASEGStoredProcess.
        /// </summary>
        [DispId(0)]
        ISASEGStoredProcess  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
