/*
 * Dual COM interface for a stored process. It exposes notes, results, a log and its parameter
 * list, whose values can be set, and Run executes it.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


[ComVisible(true)]
[Guid("20C25211-A922-47E0-8728-0149F1844BCE")]
public interface ISASEGStoredProcess : ISASEGItem
{
	#region Interface ISASEGStoredProcess
	string Name { [return: MarshalAs(UnmanagedType.BStr)] get;  [param: MarshalAs(UnmanagedType.BStr)]  set; }
	int Type { get; }
	ISASEGNotes Notes { get; }
	ISASEGResults Results { get; }
	ISASEGLog Log { get; }
	ISASEGStoredProcessParameterList Parameters { get; }

		void Run();

	#endregion // Interface ISASEGStoredProcess
	}
}
