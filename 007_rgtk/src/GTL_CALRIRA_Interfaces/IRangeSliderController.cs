/*
 * A prompt controller for range sliders: reports orientation and temporal data, gives default,
 * data and selected ranges as lists of doubles, and snaps numeric values, with or without a bias.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRangeSliderController : IPromptElementController
    {
		bool isHorizontal();
		bool hasTemporalData();
		List<double> getDefaultRange();
		List<double> getCurrentDataRange();
		List<double> getCurrentSelectedRange();
		double getCurrentSelectedRangeMagnitude();
		double getSnapInterval();
		double snapNumericValue(double value, double bias);
		double snapNumericValue(double value);
		/// <summary>
		/// Takes the minimum and maximum as two doubles, while the matching getter returns the
		/// range as a list.
		/// </summary>
		void setCurrentSelectedRange(double minimum, double maximum);
		string getFormattedValue(double value);
    }
}
