/*
 * Names the kinds returned by ISASEGProjectParameter.Type. Members are numbered 0 to 6 in
 * declaration order, so reordering them changes the value a COM client receives.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("52CD4532-FBFC-4113-896C-FBACFBB0B347")]
	public enum ProjectParameterType
	{
		ProjectParmTypeDate,
		ProjectParmTypeDateTime,
		ProjectParmTypeTime,
		ProjectParmTypeFloat,
		ProjectParmTypeInteger,
		ProjectParmTypeString,
		ProjectParmTypeVariableName
	}
}
