/*
 * Controller for a prompt element: the current selection can be held as one value, a list of
 * values, or a set of row indices, and the controller also gives the model, style chains, column,
 * label, defaults and per-row frequencies.
 */
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IPromptElementController : IDataVisualElementController
    {
		IDataValue getCurrentValue();
		void setCurrentValue(IDataValue currentValue);
		List<IDataValue> getCurrentValues();
		void setCurrentValues(List<IDataValue> currentValues);
		/// <summary>
		/// A SortedSet keeps the indices in ascending order and holds each index once, so adding
		/// the same row index twice leaves one entry.
		/// </summary>
		SortedSet<uint> getCurrentValuesInTermsOfOrderedUniqueRowIndices();
		void setCurrentValuesInTermsOfOrderedUniqueRowIndices(SortedSet<uint> currentValuesInTermsOfOrderedUniqueRowIndices);
		IPromptElement getModel();
		IStyleChain getStyleChain();
		IStyleChain getSelectionStyleChain();
		IColumn getColumn();
		bool isSectionFilter();
		string getLabel();
		IDataValue getDefaultValue();
		List<IDataValue> getDefaultValueCollection();
		void saveState();
		List<uint> getUniqueRowIndicies();
		List<double> getFrequencies();
		string getFormattedFrequency(int index);
    }
}
