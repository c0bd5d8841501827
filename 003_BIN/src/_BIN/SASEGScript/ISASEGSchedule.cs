/*
 * Dual COM interface for a schedule item, exposing only its name, kind and notes.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[ComVisible(true), 	Guid("6028849D-9ADB-411E-9BA1-FDAE81C1744C")]
	public interface ISASEGSchedule : ISASEGItem
	{
		#region Interface ISASEGSchedule
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get;  [param: MarshalAs(UnmanagedType.BStr)]  set; }
		int Type { get; }
		ISASEGNotes Notes { get; }
		#endregion // Interface ISASEGSchedule
		}
	}
