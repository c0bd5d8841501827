/*
 * Enumerable COM collection of ISASEGInformationMap items, returned by
 * ISASEGProject.InformationMapCollection. DispId -4 on GetEnumerator lets late-bound clients loop
 * over it with For Each, and Count gives its size.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    using System.Collections;

	[Guid("5420976F-76A6-45F5-8608-82774C61D852")]
	[ComVisible(true)]
	public interface ISASEGInformationMapCollection : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes the indexer the default member, so a script can write coll(i). The index
        /// is typed object, so any VARIANT can be passed.
        /// </summary>
        [DispId(0)]
        ISASEGInformationMap  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
