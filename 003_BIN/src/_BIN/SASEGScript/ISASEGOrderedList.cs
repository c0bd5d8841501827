/*
 * Dual COM interface for an ordered list item, which holds other project items in Items. Run takes
 * no arguments and returns nothing.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("8065598B-589B-4503-8EF1-B28A15A7B693")]
	public interface ISASEGOrderedList : ISASEGItem
	{
		#region Interface ISASEGOrderedList

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
		int Type { get; }
		ISASEGProjectItems Items { get; }
		void Run();

		#endregion //Interface ISASEGOrderedList
	}
}
