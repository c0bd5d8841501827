/*
 * COM view of one stored-process parameter. Only Value can be set; the other members describe the
 * prompt, default, description, variable name and flags.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;


	[Guid("438C658A-5D46-4A40-92BC-4B4CF69F9C17")]
	[ComVisible(true)]
	public interface ISASEGStoredProcessParameter
	{
		#region Interface ISASEGStoredProcessParameter

		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// Value is the only member of this interface with a setter; it is marshaled as a BSTR both
		/// ways.
		/// </summary>
		string Value { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)]  set; }
		string UserPrompt { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string DefaultValue { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string Description { [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// Type here is a BSTR string, unlike the int or ProjectParameterType used by the Type
		/// properties of the other interfaces.
		/// </summary>
		string Type { [return: MarshalAs(UnmanagedType.BStr)] get; }
		bool Expert { get; }
		bool Required { get; }
		bool Modifiable { get; }
		bool Visible { get; }
		string GARRETRAVariableName { [return: MarshalAs(UnmanagedType.BStr)] get; }

		#endregion // Interface ISASEGStoredProcessParameter
		}
	}
