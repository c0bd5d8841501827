/*
 * Dual COM interface for a link item that joins two other objects.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[Guid("E0EC3014-CA3A-44A3-9792-0254A6680D0F")]
	[ComVisible(true)]
	public interface ISASEGLink : ISASEGItem
	{
		#region Interface ISASEGLink

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;  [param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		/// <summary>
		/// From and To are returned as IDispatch, so callers receive untyped late-bound objects
		/// rather than a specific ISASEG interface.
		/// </summary>
		object From { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
		object To { [return: MarshalAs(UnmanagedType.IDispatch)] get; }

		#endregion //Interface ISASEGLink
	}
}
