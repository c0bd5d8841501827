/*
 * COM view of one project parameter. It reports the declared kind as ProjectParameterType, the
 * prompt, the default value and flags, and a Value that scripts can set.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;
    

	[Guid("189C6DE2-AA4F-4FF7-A85F-94677E465712")]
	[ComVisible(true)]
	public interface ISASEGProjectParameter
	{
		#region Interface ISASEGProjectParameter

		ProjectParameterType Type { get; }
		string DefaultValue { [return: MarshalAs(UnmanagedType.BStr)] get; }
		string Name { [return: MarshalAs(UnmanagedType.BStr)] get; }
		bool Password { get; }
		string Prompt { [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// Value and PromptForValue are the only members of this interface with setters.
		/// </summary>
		string Value { [return: MarshalAs(UnmanagedType.BStr)] get; [param: MarshalAs(UnmanagedType.BStr)] set; }
		bool Required { get; }
		string Description { [return: MarshalAs(UnmanagedType.BStr)] get; }
		/// <summary>
		/// The setter's argument is marshaled as a 4-byte Win32 BOOL.
		/// </summary>
		bool PromptForValue { get; [param: MarshalAs(UnmanagedType.Bool)] set; }
		/// <summary>
		/// Constraints describes the allowed values, such as the range, string length bounds and
		/// pick list.
		/// </summary>
		ISASEGProjectParameterConstraints Constraints { get; }

		#endregion // Interface ISASEGProjectParameter
		}
	}
