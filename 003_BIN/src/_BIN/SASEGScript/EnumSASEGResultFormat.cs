/*
 * Lists the result output formats exposed to COM, numbered 0 (egHTMLResult) through 4
 * (egXMLResult).
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("2CC4926C-116F-4947-BD82-307D490BAD7E")]
	public enum SASEGResultFormat
	{
		egHTMLResult,
		egRTFResult,
		egPDFResult,
		egTextResult,
		egXMLResult
	}
}
