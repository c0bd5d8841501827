/*
 * Read-only COM view of the limits on a project parameter. The numeric range and step are doubles,
 * the string length bounds are ints, and a list flag, separator and variable kind are included.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[Guid("7F3D50B7-F28C-4223-93C3-1CC505CFCD73")]
	[ComVisible(true)]
	public interface ISASEGProjectParameterConstraints
	{
		#region Interface ISASEGProjectParameterConstraints
		bool HasList { get; }
		double Increment { get; }
		double RangeMax { get; }
		double RangeMin { get; }
		bool MultiSelectList { get; }
		string Separator { [return: MarshalAs(UnmanagedType.BStr)] get; }
		int StringLengthMax { get; }
		int StringLengthMin { get; }
		VariableNameType VarType { get; }
        /// <summary>
        /// PickList is marshaled as a VARIANT, so callers must check the runtime type of the
        /// returned value before using it.
        /// </summary>
        object PickList { [return: MarshalAs(UnmanagedType.Struct)] get; }
		#endregion // Interface ISASEGProjectParameterConstraints
		}
	}
