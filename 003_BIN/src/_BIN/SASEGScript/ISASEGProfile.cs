/*
 * Read-only COM view of a profile: its name, description, host name and port. Port is returned as
 * a string rather than a number, and the interface does not derive from ISASEGItem.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    
	[Guid("D255B4E4-3BCD-4CEF-B603-5C5C2C42E8AF")]
	[ComVisible(true)]
	public interface ISASEGProfile
	{
		#region Interface ISASEGProfile

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string Description { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string HostName { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string Port { [return: MarshalAs(UnmanagedType.BStr)] get; }

		#endregion //Interface ISASEGProfile
	}
}
