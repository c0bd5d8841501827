/*
 * Enumerable COM collection of ISASEGResult items, returned by Results on tasks, stored processes
 * and document builders. Count gives its size, and DispId -4 enables For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[ComVisible(true)]
	[Guid("E30A6992-ED80-40E6-8392-AF3C9CAEE501")]
	public interface ISASEGResults : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes the indexer the default member, so results(i) returns one ISASEGResult.
        /// </summary>
        [DispId(0)]
        ISASEGResult  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
