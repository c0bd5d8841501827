/*
 * Enumerable COM collection of ISASEGOutputData items, reached from OutputDatasets on code, cube,
 * query and task items. Count gives its size, and DispId -4 enables For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[Guid("A1D41BE1-B1CF-4640-B084-499B85CC2ECB")]
	[ComVisible(true)]
	public interface ISASEGOutputDatasets : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes this the default member, so datasets(i) returns one ISASEGOutputData
        /// interface.
        /// </summary>
        [DispId(0)]
        ISASEGOutputData  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
