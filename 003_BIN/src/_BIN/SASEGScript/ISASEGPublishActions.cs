/*
 * Enumerable COM collection of ISASEGPublishAction items, returned by PublishActions on many item
 * interfaces. Count gives its size, and DispId -4 lets scripts use For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	 [Guid("82007EF7-705F-4B10-A827-4D9C1A50F9E9")]
	 [ComVisible(true)]
	public interface ISASEGPublishActions : IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes this indexer the default member, so actions(i) works from late-bound
        /// scripts.
        /// </summary>
        [DispId(0)]
        ISASEGPublishAction  this[
            object index ]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
