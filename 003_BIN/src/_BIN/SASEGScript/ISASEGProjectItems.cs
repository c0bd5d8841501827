/*
 * Enumerable COM collection of every item in a project, returned by ISASEGProject.ProjectItems and
 * by the Items property of group items. Count gives its size, and DispId -4 enables For Each.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
	using System.Collections;

	[ComVisible(true)]
	[Guid("23A62A90-F5EF-41FB-BFF4-5EFBC2439B2B")]
	public interface ISASEGProjectItems : System.Collections.IEnumerable
	{
        // Methods:
        [DispId(-4)]
        new System.Collections.IEnumerator  GetEnumerator ();
        
        // Properties:
        [DispId(1)]
        int  Count
        { get ; }
        /// <summary>
        /// The default indexer returns a plain object marshaled as an interface pointer, so callers
        /// cast it to the item interface they need.
        /// </summary>
        [DispId(0)]
        object  this[object lIndex]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
    }
}
