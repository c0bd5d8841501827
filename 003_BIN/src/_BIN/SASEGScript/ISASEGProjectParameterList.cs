/*
 * Enumerable COM collection of ISASEGProjectParameter entries, returned by
 * ISASEGProject.Parameters. It has Count, a default indexer at DispId 0, and For Each support
 * through DispId -4.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[Guid("FFCFC601-2DBC-4EF7-B60A-8085AF7668F7")]
	[ComVisible(true)]
	public interface ISASEGProjectParameterList : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        [DispId(0)]
        ISASEGProjectParameter  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
        
        /// <summary>
        /// parent is passed as a raw IntPtr handle, and the method returns a bool to the caller.
        /// </summary>
        bool PromptForValues (
            IntPtr parent );
    }
}
