/*
 * Enumerable COM collection of ISASEGTask items, returned by Tasks on the project and on many
 * items. Count gives its size, and DispId -4 enables For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	 [Guid("C9758162-8979-4EF4-BAC9-FBEE017B847D")]
	 [ComVisible(true)]
	public interface ISASEGTasks : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes the indexer the default member, so tasks(i) returns one ISASEGTask.
        /// </summary>
        [DispId(0)]
        ISASEGTask  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
