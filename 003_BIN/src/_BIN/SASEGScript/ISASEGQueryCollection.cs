/*
 * Enumerable COM collection of ISASEGQuery items, returned by ISASEGProject.QueryCollection. Count
 * gives its size, and GetEnumerator at DispId -4 enables For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[ComVisible(true)]
	[Guid("3104027F-693E-4F3E-BBD4-76E3D18DA955")]
	public interface ISASEGQueryCollection : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes the indexer the default member, so queries(i) returns one ISASEGQuery.
        /// </summary>
        [DispId(0)]
        ISASEGQuery  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
