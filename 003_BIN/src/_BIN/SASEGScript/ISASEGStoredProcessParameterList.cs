/*
 * Enumerable COM collection of ISASEGStoredProcessParameter entries, returned by
 * ISASEGStoredProcess.Parameters. Count gives its size, and DispId -4 enables For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	 [Guid("61982A17-C982-4D76-875D-C652BE0A18BA")]
	 [ComVisible(true)]
	public interface ISASEGStoredProcessParameterList : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// DispId 0 makes the indexer the default member, so params(i) returns one parameter.
        /// </summary>
        [DispId(0)]
        ISASEGStoredProcessParameter  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
