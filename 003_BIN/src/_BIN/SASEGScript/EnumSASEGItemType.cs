/*
 * Lists the item kinds exposed to COM scripts. Values count up from 0 in declaration order, so
 * inserting a member shifts the value of every member after it.
 */
namespace GARRETRA.EG.Scripting

{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true)]
	[Guid("4A6AD70E-4B1D-4EAA-BCA7-E87C4C810D6A")]
	public enum SASEGItemType
	{
		egLog,
		egCode,
		egData,
		egQuery,
		egContainer,
		egDocBuilder,
		egNote,
		egResult,
		egTask,
		egTaskCode,
		egProjectParameter,
		egOutputData,
		egStoredProcess,
		egStoredProcessParameter,
		egPublishAction,
		egCube,
		/// <summary>
		/// The explicit 18 skips 16 and 17. The members after it continue from 19, so
		/// egInformationMap ends at 25.
		/// </summary>
		egReport=18,
		egReportSnapshot,
		egOrderedList,
		egSchedule,
		egLink,
		egFile,
		egIntrNetApp,
		egInformationMap
	}
}
