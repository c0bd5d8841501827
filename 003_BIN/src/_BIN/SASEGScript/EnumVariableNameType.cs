/*
 * Lists the variable kinds reported by ISASEGProjectParameterConstraints.VarType, numbered 0 to 6
 * in declaration order; VariableNameTypeNotSet is 4, not 0.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("974CBD72-08F2-47EE-8C18-582235CDF402")]
	public enum VariableNameType
	{
		VariableNameTypeCharacter,
		VariableNameTypeCurrency,
		VariableNameTypeDate,
		VariableNameTypeGeoref,
		VariableNameTypeNotSet,
		VariableNameTypeNumeric,
		VariableNameTypeTime
	}
}
