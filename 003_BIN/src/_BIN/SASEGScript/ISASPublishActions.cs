/*
 * Minimal COM list of publish actions with Count and an indexer, without the enumerator and
 * DispIds that ISASEGPublishActions declares.
 */
namespace GARRETRA.EG.Scripting
{
	using System;
	using System.Runtime.InteropServices;

	[ComVisible(true), Guid("605919E0-A82C-46F0-81DE-A83A30AC762F")]
	public interface ISASPublishActions
	{
        #region Interface ISASPublishActions
        int Count { get; }
        ISASEGPublishAction this[object i] { get; }
		#endregion // Interface ISASPublishActions
	}
}
