/*
 * Enumerable COM collection of ISASEGNote items, returned by the Notes property of many item
 * interfaces. Count gives its size, and GetEnumerator at DispId -4 lets scripts use For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[Guid("6F203555-9945-4602-94D4-A9BCF36ACA8E")]
	[ComVisible(true)]
	public interface ISASEGNotes : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes this indexer the default member, so notes(i) works from late-bound
        /// scripts.
        /// </summary>
        [DispId(0)]
        ISASEGNote  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
