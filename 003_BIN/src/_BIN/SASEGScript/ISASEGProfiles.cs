/*
 * COM collection of ISASEGProfile entries. Count gives its size, and both the indexer and Items
 * take the same object index. It is not IEnumerable and sets no DispIds.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    

	[Guid("C4A64316-B808-41E3-BD4C-F4874432BE38")]
	[ComVisible(true)]
	public interface ISASEGProfiles
	{
        // Properties:
        int  Count
        { get ; }
        
        ISASEGProfile  this[
            object index ]
        { [return: MarshalAs(UnmanagedType.Interface)] get ; }
        
        // Methods:
        
        ISASEGProfile  Items (
            object index );
    }
}
