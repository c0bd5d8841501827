/*
 * Classifies text values as dates, times, date-times, numbers or currency amounts by scanning
 * their characters, and folds the classifications of one column's values into a single column
 * type. GetRawDataType runs separate date, time and number scanners on a value and ORs their
 * RawTypeEnum flags, so one value may keep several readings at once. MergeRawDataTypes takes the
 * flags gathered so far and a new value's flags and narrows the readings through small per-kind
 * merge helpers, falling back to String on a conflict. After the last value,
 * MakeFinalTypeDetermination settles readings that are still ambiguous using the current UI
 * culture's short date pattern and currency decimal separator. Apart from a character array used
 * for trimming, no state is kept between calls.
 */
using System;
using System.Globalization;
using System.Text;



namespace GARRETRA.EC
{
    /// <summary>This class contains methods for dealing with types of raw data.</summary>
	public sealed class RawDataTypes
	{
        /// <summary>
        /// Every member is static; the private constructor keeps the class from being instantiated.
        /// </summary>
        private RawDataTypes() {}


        /// <summary>
        /// The main method of this class. It determines the raw type of the given
        /// string. Tabs are trimmed from both ends of the string before being analyzed.</summary>
        /// <param name="text">The string whose type is to be determined.</param>
        /// <returns>
        /// A combination of members of <see cref="RawTypeEnum" />.</returns>
		public static RawTypeEnum GetRawDataType(string text)
		{
            // Without this check a lone "." would come back None from all three scanners and then
            // be labelled String by the fallback below; returning None here keeps it an empty
            // value, like blank text. A null text throws here because Trim is called on it.
            if (text.Trim() == ".")
            {
                return RawTypeEnum.None;
            }

            // Each scanner judges the whole value on its own and the flags are ORed, so one value
            // may carry several readings: "1.5" gives Time_24Hr | Numeric_Period, "12:30:45" gives
            // Date_MM_DD_YY | Time_24Hr, and "010299" gives Date_DDMMYY | Date_MMDDYY |
            // Numeric_None. MergeRawDataTypes has a branch for each such pairing.
            RawTypeEnum result = CheckForDateOrDateTime(text);
            result |= CheckForTime(text, true);
            result |= CheckForNumericOrCurrency(text);

            // Only spaces are trimmed for this test, so text made only of spaces stays None, while
            // text holding a tab, such as "\t", is rejected by every scanner and becomes String.
            if ((result == RawTypeEnum.None) && (text.Trim(spaces).Length != 0))
            {
                result = RawTypeEnum.String;
            }

            return result;
        }


        /// <summary>
        /// The algorithm that determines types for a dataset will see two values for each
        /// column in each row: an <code>overAllTypes</code> value and a
        /// <code>currTypes</code> value. This method merges those two values and
        /// returns the resulting merged value. You can think of
        /// <code>overAllTypes</code> as the accumulating total of all <code>currTypes</code>
        /// that have been encountered for a particular column.</summary>
        /// <param name="overAllTypes">Accumulated raw type</param>
        /// <param name="currTypes">Raw type to be merged into <code>overAllTypes</code></param>
        /// <returns>
        /// The merged raw type.</returns>
		public static RawTypeEnum MergeRawDataTypes(RawTypeEnum overAllTypes, RawTypeEnum currTypes)
		{
			// Merging into None ends in String on every path: each branch below requires the
			// accumulated value to already hold a matching kind, so the accumulated value has to
			// start from the first value's own flags. A None current value (blank text or ".")
			// also reaches the final String return. rval and rvalTmp hold partial results from the
			// helpers when two kinds must both agree.
			RawTypeEnum rval = RawTypeEnum.None;
			RawTypeEnum rvalTmp = RawTypeEnum.None;

            // if either one is a string then just return string
            if (((overAllTypes & RawTypeEnum.String) == RawTypeEnum.String)
                || ((currTypes & RawTypeEnum.String) == RawTypeEnum.String))
            {
                // String absorbs everything: once any value of a column was unreadable, every
                // later merge keeps returning String.
                return RawTypeEnum.String;
            }
            
            // we get here if neither value is a string

            // if either one is currency then return mixed numbers or string
			if ((currTypes & RawTypeEnum.Currency) != RawTypeEnum.None)
			{
                // does the old have a number value? make sure it is not currency type X if new value is currency
				if (((overAllTypes & RawTypeEnum.Numeric) != RawTypeEnum.None) &&
                    ((overAllTypes & RawTypeEnum.Currency) == RawTypeEnum.None))
				{
					// A plain number column meets a currency amount: the separators must agree and
					// the new value's symbol is added. Example: Numeric_Period merged with
					// Numeric_Period | Currency_Dollar from "$1,234.56" gives Numeric_Period |
					// Currency_Dollar.
					rval = MergeNumerics(overAllTypes, currTypes);
					if (rval == RawTypeEnum.None)
					{
						return RawTypeEnum.String;
					}
					rval |= (currTypes & RawTypeEnum.Currency);
					return rval;
				}
                else if ((overAllTypes & RawTypeEnum.Currency) != RawTypeEnum.None)
                {
                        // Both sides carry a currency: the separators and the symbols must each
                        // merge, so a dollar amount after a euro column makes MergeCurrencies
                        // return None and the result String.
                        rval = MergeNumerics(overAllTypes, currTypes);
						if (rval == RawTypeEnum.None)
						{
							return RawTypeEnum.String;
						}
						rvalTmp = MergeCurrencies(overAllTypes, currTypes);
						if (rvalTmp == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
						rval |= rvalTmp;
						return rval;
                }
				// A currency value cannot join a column that has no numeric reading, such as a
				// date or time column.
				return RawTypeEnum.String;
			}

            // at this point we know that neither have currency

            if ((currTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
            {
                // does the old have a date value
                if ((overAllTypes & RawTypeEnum.Date) != RawTypeEnum.None)
                {
                    // The current value is a date followed by a time. When the column has a date
                    // reading but no DateTime flag, the new value's time flag is taken as is; once
                    // the column is a date-time, MergeTimes requires the same 12- or 24-hour form.
                    if ((overAllTypes & RawTypeEnum.DateTime) != RawTypeEnum.DateTime)
                    {
                        rval = (currTypes & RawTypeEnum.Time);
                    }
                    else
                    {
                        rval = MergeTimes(overAllTypes, currTypes);
                        if (rval == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
                    }
                    // The date part must still share an order with the column; on success DateTime
                    // is set, so a date column that meets one date-time value becomes a date-time
                    // column.
                    rvalTmp = MergeDates(overAllTypes, currTypes);
                    if (rvalTmp == RawTypeEnum.None)
                    {
                        return RawTypeEnum.String;
                    }
                    rval |= RawTypeEnum.DateTime | rvalTmp;
                    return rval;
                }
                // A date-time value cannot follow a column that has no date reading.
                return RawTypeEnum.String;
            }

            // The current value reads both as a separated date and as a time without the DateTime
            // flag, as "12:30:45" does; both readings are carried forward as far as the column
            // allows.
            if (((currTypes & RawTypeEnum.Date) != RawTypeEnum.None) && ((currTypes & RawTypeEnum.Time) != RawTypeEnum.None))
            {
                // A column with neither a date nor a time reading shares nothing with this value.
                if ((overAllTypes == RawTypeEnum.None) ||
                    (((overAllTypes & RawTypeEnum.Date) == RawTypeEnum.None) &&
                    (((overAllTypes & RawTypeEnum.Time) == RawTypeEnum.None))))
                {
                    return RawTypeEnum.String;
                }
                else
                {
                    if ((overAllTypes & RawTypeEnum.Date) != RawTypeEnum.None)
                    {
                        rval = MergeDates(overAllTypes, currTypes);
                    }
                    if ((overAllTypes & RawTypeEnum.Time) != RawTypeEnum.None)
                    {
                        // For a date-time column the accumulated time flag is kept as it is
                        // instead of being compared with the current value's time reading.
                        if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                        {
                            rvalTmp = (overAllTypes & RawTypeEnum.Time);
                        }
                        else
                        {
                            rvalTmp = MergeTimes(overAllTypes, currTypes);
                        }
                    }
                    // A date-time column needs both the date and the time merge to succeed and
                    // stays DateTime; otherwise whichever readings survive are ORed, and the value
                    // is rejected only when none does. Example: a column of Date_MM_DD_YY |
                    // Time_24Hr merged with the same flags from "11:20:33" keeps both.
                    if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                    {
                        if ((rval == RawTypeEnum.None) || (rvalTmp == RawTypeEnum.None))
                        {
                            return RawTypeEnum.String;
                        }
                        else
                        {
                            rval |= rvalTmp | RawTypeEnum.DateTime;
                        }
                    }
                    else
                    {
                        rval |= rvalTmp;
                        if (rval == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
                    }
                    return rval;
                }
            }

            // The current value reads both as a number and as a time, as "1.5" does (Time_24Hr |
            // Numeric_Period). A date-time column, or a column with neither reading, rejects it.
            if (((currTypes & RawTypeEnum.Numeric) != RawTypeEnum.None) && ((currTypes & RawTypeEnum.Time) != RawTypeEnum.None))
            {
                if (((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime) ||
                    (((overAllTypes & RawTypeEnum.Time) == RawTypeEnum.None) &&
                    ((overAllTypes & RawTypeEnum.Numeric) == RawTypeEnum.None)))
                {
                    return RawTypeEnum.String;
                }
                else
                {
                    // the values are a numeric and a time
				    if ((overAllTypes & RawTypeEnum.Numeric) != RawTypeEnum.None)
				    {
					    // The numeric reading is merged only when the column has one; otherwise
					    // rval stays None here.
					    rval = MergeNumerics(overAllTypes, currTypes);
				    }
                    // A currency column keeps only the numeric reading and its currency flag,
                    // dropping the time reading; no currency merge is needed because values with a
                    // symbol were handled by the first branch.
                    if ((overAllTypes & RawTypeEnum.Currency) != RawTypeEnum.None)
                    {
                        if (rval == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
                        rval |= (overAllTypes & RawTypeEnum.Currency);
                        return rval;
                    }
                    else if ((overAllTypes & RawTypeEnum.Time) != RawTypeEnum.None)
                    {
                        // The time reading is ORed in when it agrees, and the value survives if
                        // either reading does. Example: a column of Time_24Hr | Numeric_Period
                        // from "1.5" merged with "2.25" keeps both readings.
                        rval |= MergeTimes(overAllTypes, currTypes);
                    }
				    if (rval == RawTypeEnum.None)
				    {
					    return RawTypeEnum.String;
				    }
				    return rval;
                }
			}
            
            // The current value reads both as a date and as a number, as "010299" does
            // (Date_DDMMYY | Date_MMDDYY | Numeric_None); only a column holding a time with
            // neither a number nor a date is rejected outright here.
            if (((currTypes & RawTypeEnum.Numeric) != RawTypeEnum.None) && ((currTypes & RawTypeEnum.Date) != RawTypeEnum.None))
            {
                if (((overAllTypes & RawTypeEnum.Time) != RawTypeEnum.None) &&
                    ((overAllTypes & RawTypeEnum.Numeric) == RawTypeEnum.None) &&
                    ((overAllTypes & RawTypeEnum.Date) == RawTypeEnum.None))
                {
                    return RawTypeEnum.String;
                }
                else
                {
                    // the values are a date (possibly with time) and a numeric value

                    if ((overAllTypes & RawTypeEnum.Numeric) != RawTypeEnum.None)
                    {
                        rval = MergeNumerics(overAllTypes, currTypes);
                    }
                    // As in the branch above, a currency column keeps only the numeric reading and
                    // its currency flag.
                    if ((overAllTypes & RawTypeEnum.Currency) != RawTypeEnum.None)
                    {
                        if (rval == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
                        rval |= (overAllTypes & RawTypeEnum.Currency);
                        return rval;
                    }
                    else if ((overAllTypes & RawTypeEnum.Date) != RawTypeEnum.None)
                    {
                        rvalTmp = MergeDates(overAllTypes, currTypes);
                    }
                    // A date-time column keeps its time flag and DateTime only while the date
                    // orders still agree, and the numeric reading is dropped because rval is
                    // overwritten.
                    if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                    {
                        if (rvalTmp == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
                        rval = rvalTmp | (overAllTypes & RawTypeEnum.Time) | RawTypeEnum.DateTime;
                        return rval;
                    }
                    else
                    {
                        // Otherwise the surviving numeric and date readings are ORed. Example: a
                        // column of Date_DDMMYY | Date_MMDDYY | Numeric_None merged with "251299"
                        // (Date_DDMMYY | Numeric_None) gives Date_DDMMYY | Numeric_None.
                        rval |= rvalTmp;
                        if (rval == RawTypeEnum.None)
                        {
                            return RawTypeEnum.String;
                        }
                        return rval;
                    }
				}
            }

            // Time-only value: the column must already hold a time and must not be a date-time,
            // and MergeTimes keeps only the time bits. Example: a column of Time_24Hr |
            // Numeric_Period merged with "13:45" (Time_24Hr) leaves Time_24Hr.
            if ((currTypes & RawTypeEnum.Time) != RawTypeEnum.None)
            {
                // new value is time, old value not time
                if (((overAllTypes & RawTypeEnum.DateTime) != RawTypeEnum.None) ||
                    (overAllTypes == RawTypeEnum.None) ||
                    ((overAllTypes & RawTypeEnum.Time) == RawTypeEnum.None))
                {
                    return RawTypeEnum.String;
                }
                rval = MergeTimes(overAllTypes, currTypes);

                if (rval == RawTypeEnum.None)
                {
                    rval = RawTypeEnum.String;
                }
                return rval;
            }
            
            // Date-only value: the column needs a date reading; a date-time column keeps its
            // DateTime and time flags, so date-only values may appear in it.
            if ((currTypes & RawTypeEnum.Date) != RawTypeEnum.None)
            {
                if ((overAllTypes == RawTypeEnum.None) ||
                    ((overAllTypes & RawTypeEnum.Date) == RawTypeEnum.None))
                {
                    return RawTypeEnum.String;
                }
                rval = MergeDates(overAllTypes, currTypes);
                if (rval == RawTypeEnum.None)
                {
                    rval = RawTypeEnum.String;
                }
                if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                {
                    rval |= RawTypeEnum.DateTime | (overAllTypes & RawTypeEnum.Time);
                }
                return rval;
            }

            // Number-only value: the column needs a numeric reading, other readings of the column
            // are dropped and any currency flag is kept. Example: a column of Time_24Hr |
            // Numeric_Period merged with "3.75", whose 75 is too large for the time scanner,
            // leaves Numeric_Period.
            if ((currTypes & RawTypeEnum.Numeric) != RawTypeEnum.None)
            {
                if ((overAllTypes & RawTypeEnum.Numeric) == RawTypeEnum.None)
                {
                    return RawTypeEnum.String;
                }
                rval = MergeNumerics(overAllTypes, currTypes);
                if (rval == RawTypeEnum.None)
                {
                    return RawTypeEnum.String;
                }
                if ((overAllTypes & RawTypeEnum.Currency) != RawTypeEnum.None)
                {
                    rval |= (overAllTypes & RawTypeEnum.Currency);
                }
                return rval;
            }

            // Anything not handled above, including a None current value, makes the column String.
            return RawTypeEnum.String;
		}



        /// <summary>If we detected valid dates and times but are still not really sure
        /// about the specific formats then this method can be called to make a
        /// guess regarding the formats.</summary>
        /// <param name="overAllTypes">
        /// The raw type detemined for a column of data after analyzing all values in
        /// the column.</param>
        /// <returns>
        /// The final raw type.</returns>
        public static RawTypeEnum MakeFinalTypeDetermination(RawTypeEnum overAllTypes)
        {
            RawTypeEnum rval = RawTypeEnum.None;

            if (overAllTypes == RawTypeEnum.String)
            {
                return RawTypeEnum.String;
            }

            if ((overAllTypes & RawTypeEnum.Date) != RawTypeEnum.None)
            {
                // Compact orders are renamed to their separated counterparts first, so DDMMYY
                // counts as DD_MM_YY and so on in every test that follows.
                if ((overAllTypes & RawTypeEnum.Date_DDMMYY) == RawTypeEnum.Date_DDMMYY)
                {
                    overAllTypes = (overAllTypes & ~RawTypeEnum.Date_DDMMYY) | RawTypeEnum.Date_DD_MM_YY;
                }
                if ((overAllTypes & RawTypeEnum.Date_MMDDYY) == RawTypeEnum.Date_MMDDYY)
                {
                    overAllTypes = (overAllTypes & ~RawTypeEnum.Date_MMDDYY) | RawTypeEnum.Date_MM_DD_YY;
                }
                if ((overAllTypes & RawTypeEnum.Date_YYMMDD) == RawTypeEnum.Date_YYMMDD)
                {
                    overAllTypes = (overAllTypes & ~RawTypeEnum.Date_YYMMDD) | RawTypeEnum.Date_YY_MM_DD;
                }

                rval = (overAllTypes & RawTypeEnum.Date);
                
                // A single remaining date order is final, and the whole accumulated value, time
                // and other bits included, is returned unchanged.
                if ((rval == RawTypeEnum.Date_DDMONYY) || 
                    (rval == RawTypeEnum.Date_DD_MM_YY) || 
                    (rval == RawTypeEnum.Date_MM_DD_YY) || 
                    (rval == RawTypeEnum.Date_YY_MM_DD))
                {
                    return overAllTypes;
                }

                string shortDatePattern;
                int firstDateIndex;

                // Several orders remain, so the first of 'd', 'M' or 'y' in the current UI
                // culture's short date pattern picks one. Example: with a pattern "M/d/yyyy" a
                // column of Date_DD_MM_YY | Date_MM_DD_YY becomes Date_MM_DD_YY, with "dd.MM.yyyy"
                // it becomes Date_DD_MM_YY.
                shortDatePattern = CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern;

                firstDateIndex = shortDatePattern.IndexOfAny(new char[] { 'd', 'M', 'y' });
                if (firstDateIndex != -1)
                {
                    if ((shortDatePattern[firstDateIndex] == 'd') && ((rval & RawTypeEnum.Date_DD_MM_YY) == RawTypeEnum.Date_DD_MM_YY))
                    {
                        // A date-time column keeps its time and DateTime flags; otherwise the time
                        // bits are cleared too, so a column that was both an ambiguous date and a
                        // time settles as a date. The same rule holds in each branch below.
                        if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                        {
                            return (overAllTypes & ~RawTypeEnum.Date)
                                | RawTypeEnum.Date_DD_MM_YY;
                        }
                        else
                        {
                            return (overAllTypes & ~(RawTypeEnum.Date | RawTypeEnum.Time)) | RawTypeEnum.Date_DD_MM_YY;
                        }
                    }
                    if ((shortDatePattern[firstDateIndex] == 'M') && ((rval & RawTypeEnum.Date_MM_DD_YY) == RawTypeEnum.Date_MM_DD_YY))
                    {
                        if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                        {
                            return (overAllTypes & ~RawTypeEnum.Date)
                                | RawTypeEnum.Date_MM_DD_YY;
                        }
                        else
                        {
                            return (overAllTypes & ~(RawTypeEnum.Date | RawTypeEnum.Time)) | RawTypeEnum.Date_MM_DD_YY;
                        }
                    }
                    if ((shortDatePattern[firstDateIndex] == 'y') && ((rval & RawTypeEnum.Date_YY_MM_DD) == RawTypeEnum.Date_YY_MM_DD))
                    {
                        if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                        {
                            return (overAllTypes & ~RawTypeEnum.Date)
                                | RawTypeEnum.Date_YY_MM_DD;
                        }
                        else
                        {
                            return (overAllTypes & ~(RawTypeEnum.Date | RawTypeEnum.Time)) | RawTypeEnum.Date_YY_MM_DD;
                        }
                    }
                }

                // When the culture's leading field matches no remaining order, Date_MM_DD_YY is
                // preferred, then Date_YY_MM_DD. Example: Date_DD_MM_YY | Date_YY_MM_DD under a
                // pattern starting with 'M' ends as Date_YY_MM_DD.
                if ((rval & RawTypeEnum.Date_MM_DD_YY) == RawTypeEnum.Date_MM_DD_YY)
                {
                    if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                    {
                        return (overAllTypes & ~RawTypeEnum.Date)
                            | RawTypeEnum.Date_MM_DD_YY;
                    }
                    else
                    {
                        return (overAllTypes & ~(RawTypeEnum.Date | RawTypeEnum.Time)) | RawTypeEnum.Date_MM_DD_YY;
                    }
                }
                
                if ((rval & RawTypeEnum.Date_YY_MM_DD) == RawTypeEnum.Date_YY_MM_DD)
                {
                    if ((overAllTypes & RawTypeEnum.DateTime) == RawTypeEnum.DateTime)
                    {
                        return (overAllTypes & ~RawTypeEnum.Date)
                            | RawTypeEnum.Date_YY_MM_DD;
                    }
                    else
                    {
                        return (overAllTypes & ~(RawTypeEnum.Date | RawTypeEnum.Time)) | RawTypeEnum.Date_YY_MM_DD;
                    }
                }
            }  // end if Date

            // A time is final only when it is the accumulated value's sole flag; a time combined
            // with a number falls through to the numeric checks.
            if ((overAllTypes & RawTypeEnum.Time) != RawTypeEnum.None)
            {
                if ((overAllTypes == RawTypeEnum.Time_12Hr) || (overAllTypes == RawTypeEnum.Time_24Hr))
                {
                    return overAllTypes;
                }
            }

            // Numeric results keep the currency flag and one numeric flag, dropping leftover time
            // or date readings; a numeric part that is not one single flag, or a value matching no
            // case, ends as String. Example: Time_24Hr | Numeric_Period from a column of "1.5" and
            // "2.25" ends as Numeric_Period.
            if ((overAllTypes & RawTypeEnum.Numeric) != RawTypeEnum.None)
            {
                rval = (overAllTypes & RawTypeEnum.Numeric);
                if (rval == RawTypeEnum.Numeric_None)
                {
                    return (overAllTypes & RawTypeEnum.Currency) | RawTypeEnum.Numeric_None;
                }
                else if ((rval == RawTypeEnum.Numeric_AssumedPeriod) || (rval == RawTypeEnum.Numeric_AssumedComma))
                {
                    // Either assumed flag is settled by the culture's currency decimal separator:
                    // a comma gives Numeric_Comma, anything else Numeric_Period.
                    if (CultureInfo.CurrentUICulture.NumberFormat.CurrencyDecimalSeparator == ",")
                    {
                        rval = RawTypeEnum.Numeric_Comma;
                    }
                    else
                    {
                        rval = RawTypeEnum.Numeric_Period;
                    }
                    return (overAllTypes & RawTypeEnum.Currency) | rval;
                }
                else if ((rval == RawTypeEnum.Numeric_Period) || (rval == RawTypeEnum.Numeric_Comma))
                {
                    return (overAllTypes & RawTypeEnum.Currency) | rval;
                }
            }

            // if we get to this point then the values had conflicting types, so return string
            return RawTypeEnum.String;
        }



        /// <summary>
        /// Tests whether a value is a number, possibly after a leading currency symbol, and which
        /// character is its decimal separator. The positions of the last '.' or ',' and of any
        /// separator of the other kind fix the radix and thousands characters first; then a pass
        /// over the characters checks signs, parentheses, digits and exponent; finally an assumed
        /// separator is made definite or swapped. Returns None when the text is not a number.
        /// </summary>
        private static RawTypeEnum CheckForNumericOrCurrency(string value)
        {
            // hasDigits records digits before the radix and hasNumericDigit digits after it, with
            // sb collecting the latter so their count can be tested at the end.
            bool hasSign = false;
            bool acctNeg = false;
            bool hasDigits = false;
            bool hasRadix = false;
            bool isExp = false;
            bool expDigit = false;
            bool hasNumericDigit = false;
            StringBuilder sb = new StringBuilder();
            char thousands = '\0';
            char radix = '\0';
            RawTypeEnum rval = RawTypeEnum.None;
            RawTypeEnum rvaltmp;


            // Surrounding whitespace is removed, so the index tests below refer to the trimmed
            // text; empty text is not a number.
            value = value.Trim();

            if (value.Length == 0)
            {
                return RawTypeEnum.None;
            }


            // currency specific

            // for all cultures, the thousands and radix characters are different,
            // so we need to distinctly know each one in the strings we process

            // we can assume the radix is the one that is LAST
            // so, if we find one, look for other, if not found, then figure it out
            // from the one already found

            int foundAt;
            // The last separator is taken as the radix. Example: in "1,234.56" the last one is '.'
            // at index 5 and ',' is found at index 1, so '.' is the radix and ',' the thousands
            // character.
            foundAt = value.LastIndexOfAny(new char[] { '.', ',' });
            if (foundAt != -1)
            {
                int otherFound;

                otherFound = value.IndexOf(value[foundAt] == '.' ? ',' : '.');
                if (otherFound != -1)
                {
                    // we found both types
                    int lastGroupEnd;

                    radix = value[foundAt];
                    thousands = value[otherFound];

                    // if we get a value like 1.2,3  ... we can't handle this at all
                    lastGroupEnd = value.LastIndexOf(thousands);

                    // Exactly three digits must lie between the last thousands character and the
                    // radix; the distance of 4 also keeps the three index reads before the radix.
                    // Example: "1,234.56" gives 5 - 1 = 4 and passes, "1,23.4" fails.
                    if (((foundAt - lastGroupEnd) != 4)
                        || (!Char.IsDigit(value[lastGroupEnd + 1])
                        || (!Char.IsDigit(value[lastGroupEnd + 2]))
                        || (!Char.IsDigit(value[lastGroupEnd + 3]))))

                    {
                        return RawTypeEnum.None;
                    }

                    // Two distinct separators fix the reading, so the flag is definite rather than
                    // assumed.
                    rval = (radix == '.') ? RawTypeEnum.Numeric_Period : RawTypeEnum.Numeric_Comma;
                }
                else
                {
                    // otherFound == -1 so only one type of character was found

                    if (value.IndexOf(value[foundAt]) != foundAt)
                    {
                        // two instances of the current character found, so it
                        // must be the thousands separator

                        thousands = value[foundAt];

                        // the last group must have exactly three digits

                        if (((value.Length - foundAt) < 4)
                            || (!Char.IsDigit(value[foundAt + 1]))
                            || (!Char.IsDigit(value[foundAt + 2]))
                            || (!Char.IsDigit(value[foundAt + 3]))
                            || (((value.Length - foundAt) > 4)
                            && (Char.IsDigit(value[foundAt + 4]))))
                        {
                            // Rejected when fewer than three characters follow the last separator,
                            // any of them is not a digit, or a fourth digit follows; the length
                            // test is evaluated first so the index reads stay in range.
                            return RawTypeEnum.None;
                        }
                        // Example: "1.234.567" has '.' twice and the last is followed by exactly
                        // 567, so '.' is thousands and the decimal separator is taken to be a
                        // comma.
                        rval = (thousands == '.') ? RawTypeEnum.Numeric_Comma : RawTypeEnum.Numeric_Period;
                    }
                    else
                    {
                        // only one found so we assume it is radix
                        radix = value[foundAt];
                        // A single separator could be either kind, so it is recorded as assumed;
                        // the end of the method decides it from the number of digits after it.
                        rval = (radix == '.') ? RawTypeEnum.Numeric_AssumedPeriod : RawTypeEnum.Numeric_AssumedComma;
                    }
                }
            }
            else
            {
                // radix and thousands == '\0'
                rval = RawTypeEnum.Numeric_None;
            }
            // end if currency

            char dollar = value[0];

            // A leading dollar, euro, pound or yen sign adds its currency flag and is cut off, so
            // index 0 in the loop then refers to the character after the symbol, where a sign or
            // '(' may stand. The generic currency sign '\xa4' adds no flag and stays in the text.
            switch (dollar)
            {
                case '$':
                    rval |= RawTypeEnum.Currency_Dollar;
                    value = value.Substring(1);
                    break;
                case '€':
                    rval |= RawTypeEnum.Currency_Euro;
                    value = value.Substring(1);
                    break;
                case '£':
                    rval |= RawTypeEnum.Currency_Pound;
                    value = value.Substring(1);
                    break;
                case '¥':
                    rval |= RawTypeEnum.Currency_Yen;
                    value = value.Substring(1);
                    break;
                case '\xa4':
                    break;
            }

            // Spaces and the thousands character are skipped wherever they appear; slots holding
            // '\0' never match, so with no thousands character only spaces are skipped. Example:
            // "1 234" passes as Numeric_None.
            char[] validChars = new char[4];

            validChars[0] = ' ';
            validChars[1] = thousands;

            for (int i = 0; i < value.Length; i++)
            {
                char c;

                c = value[i];

                if ((validChars[0] != '\0') && (c == validChars[0]))
                {
                    // is it a space?
                    continue;
                }
                else if ((validChars[1] != '\0') && (c == validChars[1]))
                {
                    // is it the thousands separator for currency?
                    continue;
                }
                else if ((validChars[2] != '\0') && (c == validChars[2]))
                {
                    // is it a thousands separator for currency?
                    continue;
                }
                else if ((validChars[3] != '\0') && (c == validChars[3]))
                {
                    // is it a thousands separator for currency?
                    continue;
                }

                // A leading '+', '-' or '(' is allowed once; '(' starts an accounting negative
                // that must close with ')'.
                if (i == 0)
                {
                    if ((c == '+') || (c == '-') || (c == '('))
                    {
                        hasSign = true;
                        if (c == '(')
                        {
                            acctNeg = true;
                        }
                        continue;
                    }
                }

                // The closing ')' must be the last character, after at least one digit and after
                // exponent digits if there is an exponent; the flags are returned here without the
                // adjustment of assumed separators at the end of the method.
                if (acctNeg)
                {
                    if (c == ')')
                    {
                        if ((i + 1) < value.Length)
                        {
                            return RawTypeEnum.None;
                        }
                        else if ((!hasDigits && !hasNumericDigit) || (isExp && !expDigit))
                        {
                            return RawTypeEnum.None;
                        }
                        return rval;
                    }
                }

                // After 'e' or 'E', and an optional sign skipped by i++, only digits may follow.
                if (isExp)
                {
                    if (Char.IsDigit(c))
                    {
                        expDigit = true;
                    }
                    else
                    {
                        return RawTypeEnum.None;
                    }
                }
                else if (hasRadix)
                {
                    // After the radix, digits are counted into sb, a second '.' or ',' is
                    // rejected, and a sign is allowed only as the last character and only after a
                    // digit.
                    switch (c)
                    {
                        case '+':
                        case '-':
                            if (hasSign)
                            {
                                return RawTypeEnum.None;
                            }
                            hasSign = true;
                            if ((i + 1) < value.Length)
                            {
                                // we can't get a sign after radix, except at end
                                return RawTypeEnum.None;
                            }
                            else if (!hasDigits && !hasNumericDigit)
                            {
                                return RawTypeEnum.None;
                            }
                            return rval;
                        case 'E':
                        case 'e':
                            isExp = true;
                            if (((i + 1) < value.Length) && ((value[i + 1] == '+') || (value[i + 1] == '-')))
                            {
                                i++;
                            }
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            hasNumericDigit = true;
                            sb.Append(c);
                            break;
                        default:
                            return RawTypeEnum.None;
                    }
                }
                else
                {
                    // Before the radix, any '.' or ',' not skipped as the thousands character
                    // becomes the radix, and a sign that is not first must be the last character,
                    // returning the flags at once.
                    switch (c)
                    {
                        case '+':
                        case '-':
                            if (hasSign)
                            {
                                return RawTypeEnum.None;
                            }
                            hasSign = true;
                            if ((i + 1) < value.Length)
                            {
                                // we can't get a trailing sign, except at end
                                return RawTypeEnum.None;
                            }
                            return rval;
                        case ',':
                        case '.':
                            hasRadix = true;
                            break;
                        case 'E':
                        case 'e':
                            isExp = true;
                            if ((i + 1) < value.Length)
                            {
                                if ((value[i + 1] == '+') || (value[i + 1] == '-'))
                                {
                                    i++;
                                }
                            }
                            break;
                        case '0':
                        case '1':
                        case '2':
                        case '3':
                        case '4':
                        case '5':
                        case '6':
                        case '7':
                        case '8':
                        case '9':
                            hasDigits = true;
                            break;
                        default:
                            return RawTypeEnum.None;
                    }
                }
            }

            // A number needs at least one digit, and an exponent needs digits after it: "e5" and
            // "1e" are both rejected.
            if ((!hasDigits && !hasNumericDigit) || (isExp && !expDigit))
            {
                return RawTypeEnum.None;
            }

            // ok, check if we have 1 or 2 thousands sep after leading zeros
            // get rest of stuff, and leading zeros
            rvaltmp = rval & RawTypeEnum.Numeric;
            // An assumed separator followed by exactly three digits could be a thousands
            // character, so the reading is swapped: "1.234" ends as Numeric_AssumedComma. Any
            // other count makes it definite: "1.5" ends as Numeric_Period and "1,5" as
            // Numeric_Comma.
            if ((rvaltmp == RawTypeEnum.Numeric_AssumedPeriod) || (rvaltmp == RawTypeEnum.Numeric_AssumedComma))
            {
                if (hasNumericDigit && (sb.Length == 3))
                {
                    if (rvaltmp == RawTypeEnum.Numeric_AssumedPeriod)
                    {
                        rvaltmp = RawTypeEnum.Numeric_AssumedComma;
                    }
                    else
                    {
                        rvaltmp = RawTypeEnum.Numeric_AssumedPeriod;
                    }
                }
                else if (rvaltmp == RawTypeEnum.Numeric_AssumedPeriod)
                {
                    rvaltmp = RawTypeEnum.Numeric_Period;
                }
                else
                {
                    rvaltmp = RawTypeEnum.Numeric_Comma;
                }

                // Only the numeric bits are replaced; a currency flag set earlier is kept.
                rval = (rval & ~RawTypeEnum.Numeric) | rvaltmp;
            }

            return rval;
        }



        /// <summary>
        /// Tests for a date: a leading digit run followed either by nothing (a compact date of 6 or
        /// 8 digits) or by a middle part and a year joined by one of ':', '/', '-', '.', ' ', where
        /// the middle part may be a month word. Starting from every order, it clears the orders
        /// whose field values cannot fit, and a trailing time after a space or ':' adds its time
        /// flag and DateTime. Returns None when the text lacks a date's shape.
        /// </summary>
        private static RawTypeEnum CheckForDateOrDateTime(string value)
        {
            int valueLength = value.Length;
            int curPos = 0;
            int startPos = 0;
            string isoPartString = null;
            string garretraPartString = null;
            string yearPartString = null;
            // Starts with every separated order plus the month-word form; fields later remove the
            // orders they rule out.
            RawTypeEnum rval = RawTypeEnum.Date_Actual;

            // Leading spaces and tabs are skipped; text that is blank to the end is not a date.
            for ( ; (curPos < valueLength) && ((value[curPos] == ' ') || (value[curPos] == '\t')); curPos++)
            {};
            if (curPos >= valueLength)
            {
                return RawTypeEnum.None;
            }

            startPos = curPos;
            for (; (curPos < valueLength) && Char.IsDigit(value[curPos]); curPos++)
            {};
            if (startPos == curPos)
            {
                return RawTypeEnum.None;
            }
            // isoPartString holds the first digit run; a value not starting with a digit is not a
            // date.
            isoPartString = value.Substring(startPos, curPos - startPos);

            // save pos and check for time, no tabs allowed
            startPos = curPos;
            // Whitespace after the first run is passed over only to learn whether anything
            // follows; if nothing does, garretraPartString stays null and the value is handled as
            // a compact date. Otherwise scanning restarts right after the digits.
            for (; (curPos < valueLength) && ((value[curPos] == ' ') || (value[curPos] == '\t')); curPos++)
            {
            };
            if (curPos < valueLength)
            {
                char sep = '\0';

                // make sure we didn't skip forward for fun
                curPos = startPos;

                // The separator is optional, but when present the same character must follow the
                // middle part, so "12-05/2020" is rejected.
                if (":/-. ".IndexOf(value[curPos]) != -1)
                {
                    sep = value[curPos];
                    curPos++;
                }

                startPos = curPos; // new beginning for the ending point of the numeric value

                // alphabetic means a month name follows
                if ((curPos < value.Length) && Char.IsLetter(value[curPos]))
                {
                    // A letter starts a month word: the flags become only Date_DDMONYY and the
                    // whole word is taken. Without a separator only this form can follow, since
                    // any other character leaves the middle part empty.
                    rval = RawTypeEnum.Date_DDMONYY;
                    // skip to end of the word
                    for (; (curPos < valueLength) && Char.IsLetter(value[curPos]); curPos++)
                    {
                    }
                }
                else
                {
                    rval &= ~RawTypeEnum.Date_DDMONYY;

                    // skip to end of the word
                    for (; (curPos < valueLength) && Char.IsDigit(value[curPos]); curPos++)
                    {
                    }
                }
                
                // if (curPos == value.Length) then this is date or time, we can tell later
                if (startPos == curPos)
                {
                    return RawTypeEnum.None;
                }
                garretraPartString = value.Substring(startPos, curPos - startPos);

                // Without a separator the year follows the word directly, as in "5Jan2020".
                if (sep != '\0')
                {
                    if ((curPos >= value.Length) || (value[curPos] != sep))
                    {
                        return RawTypeEnum.None;
                    }
                    curPos++;
                }
                startPos = curPos;

                // get year value
                for (; (curPos < valueLength) && Char.IsDigit(value[curPos]); curPos++)
                {
                };
                if (startPos == curPos)
                {
                    return RawTypeEnum.None;
                }
                yearPartString = value.Substring(startPos, curPos - startPos);
                
                // ok, check for time or an error
                if (curPos < valueLength)
                {
                    // if space or ':' and the char after is digit, the rest is a time
                    if ((((value[curPos] == ' ') || (value[curPos] == ':')) &&
                        ((curPos + 1 < valueLength) && (Char.IsDigit(value[curPos + 1])))))
                    {
                        // A space or ':' followed by a digit starts a time, checked from the
                        // character after it without trimming; a valid time adds its flag and
                        // DateTime. Example: "25/12/2020 14:30" yields Date_DD_MM_YY | Time_24Hr |
                        // DateTime.
                        RawTypeEnum res = CheckForTime(value.Substring(curPos + 1), false);
                        if (res == RawTypeEnum.None)
                        {
                            return RawTypeEnum.None;
                        }
                        rval |= res | RawTypeEnum.DateTime;
                    }
                    else
                    {
                        // otherwise only trailing spaces and tabs are allowed
                        while ((curPos < valueLength) && ((value[curPos] == ' ') || (value[curPos] == '\t')))
                        {
                            curPos++;
                        };

                        // not at the end yet, we don't know what it is
                        if (curPos < valueLength)
                        {
                            // Any other trailing text rules out a date.
                            return RawTypeEnum.None;
                        }
                    }
                }
            }

            if (garretraPartString == null)
            {
                int isovar;
                int sasvar;
                int mvar;
                int svar;

                // Compact date: each compact order starts possible. Six digits are read as three
                // two-digit pairs, eight as four; other lengths are rejected.
                rval = RawTypeEnum.Date_Assumed;
                if (isoPartString.Length == 6)
                {
                    isovar = int.Parse(isoPartString.Substring(0, 2), NumberFormatInfo.InvariantInfo);
                    sasvar = int.Parse(isoPartString.Substring(2, 2), NumberFormatInfo.InvariantInfo);
                    mvar = int.Parse(isoPartString.Substring(4, 2), NumberFormatInfo.InvariantInfo);

                    // The middle pair is a day or a month in every compact order, so it must be
                    // 1..31; above 12 it can only be a day, which leaves only MMDDYY.
                    if ((sasvar < 1) || (sasvar > 31))
                    {
                        return RawTypeEnum.None;
                    }
                    if (sasvar > 12)
                    {
                        rval &= ~(RawTypeEnum.Date_DDMMYY | RawTypeEnum.Date_YYMMDD);
                    }
                    // A first pair above 12 cannot be a month, and above 31 it cannot be a day
                    // either, which leaves only YYMMDD.
                    if (isovar > 12)
                    {
                        rval &= ~RawTypeEnum.Date_MMDDYY;
                        if (isovar > 31)
                        {
                            if (isovar > 9999)
                            {
                                return RawTypeEnum.None;
                            }
                            else
                            {
                                rval &= ~RawTypeEnum.Date_DDMMYY;
                            }
                        }
                    }
                    // The last pair is the day in YYMMDD. Example: "251299" keeps only
                    // Date_DDMMYY, since 25 rules out MMDDYY and 99 rules out YYMMDD, while
                    // "991399" clears all three and the method returns None.
                    if ((mvar < 1) || (mvar > 31))
                    {
                        rval &= ~RawTypeEnum.Date_YYMMDD;
                    }
                }
                else if (isoPartString.Length == 8)
                {
                    isovar = int.Parse(isoPartString.Substring(0, 2), NumberFormatInfo.InvariantInfo);
                    sasvar = int.Parse(isoPartString.Substring(2, 2), NumberFormatInfo.InvariantInfo);
                    mvar = int.Parse(isoPartString.Substring(4, 2), NumberFormatInfo.InvariantInfo);
                    svar = int.Parse(isoPartString.Substring(6, 2), NumberFormatInfo.InvariantInfo);

                    // For eight digits YYMMDD reads a four-digit year, then the month in pair
                    // three (1..12) and the day in pair four (1..31); DDMMYY and MMDDYY read pairs
                    // one and two. Example: "20240115" keeps only Date_YYMMDD, since 20 rules out
                    // MMDDYY and 24 rules out DDMMYY.
                    if ((mvar < 1) || (svar < 1) || (mvar > 12) || (svar > 31))
                    {
                        rval &= ~RawTypeEnum.Date_YYMMDD;
                    }

                    // A zero in either of the first two pairs cannot be a day or a month, so both
                    // day/month orders go.
                    if ((isovar == 0) || (sasvar == 0))
                    {
                        rval &= ~(RawTypeEnum.Date_DDMMYY | RawTypeEnum.Date_MMDDYY);
                    }
                    else
                    {
                        if (isovar > 12)
                        {
                            rval &= ~RawTypeEnum.Date_MMDDYY;
                            if (isovar > 31)
                            {
                                rval &= ~RawTypeEnum.Date_DDMMYY;
                            }
                        }
                        if (sasvar > 12)
                        {
                            rval &= ~RawTypeEnum.Date_DDMMYY;
                            if (sasvar > 31)
                            {
                                rval &= ~RawTypeEnum.Date_MMDDYY;
                            }
                        }
                    }
                }
                else
                {
                    // bad date value
                    return RawTypeEnum.None;
                }
            }
            else
            {
                if (yearPartString == null)
                {
                    return RawTypeEnum.None;
                }

                // Month-word form: the word must have three letters, the day one or two digits in
                // 1..31, and the year at most four digits. Example: "5 Jan 2020" passes.
                if ((rval & RawTypeEnum.Date) == RawTypeEnum.Date_DDMONYY)
                {
                    int dayvar;

                    // month name is 3 letters
                    if (garretraPartString.Length != 3)
                    {
                        return RawTypeEnum.None;
                    }

                    // day is 1 - 2 digits
                    if ((isoPartString.Length < 1) || (isoPartString.Length > 2))
                    {
                        return RawTypeEnum.None;
                    }
                    dayvar = int.Parse(isoPartString, NumberFormatInfo.InvariantInfo);
                    if ((dayvar < 1) || (dayvar > 31))
                    {
                        return RawTypeEnum.None;
                    }

                    // the year is always 4 digits or less
					if (yearPartString.Length > 4)
					{
						return RawTypeEnum.None;
					}
                }
                else
                {
                    int isovar;
                    int sasvar;
                    int mvar;

                    // Each field is parsed as an invariant integer; a run too long for Int32 makes
                    // TryParse fail and the value is rejected.
                    if (!Int32.TryParse(isoPartString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out isovar)
                        || !Int32.TryParse(garretraPartString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out sasvar)
                        || !Int32.TryParse(yearPartString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out mvar))
                    {
                        return RawTypeEnum.None;
                    }

                    // day or month is zero, we can't know which is which, so
                    // the separated day/month orders are excluded
                    if ((isovar == 0) || (sasvar == 0))
                    {
                        rval &= ~(RawTypeEnum.Date_DD_MM_YY | RawTypeEnum.Date_MM_DD_YY);
                    }

                    // last value is zero, so it can't be a day at the end
                    if (mvar == 0)
                    {
                        rval &= ~RawTypeEnum.Date_YY_MM_DD;
                    }

                    // value 1 - 12 is day or month only with ':' or ' ' or '/' sep'd
                    // however could be 0/10/0, etc... if both of the first two values
                    // are in that range, then use a more generic check, not 0-31 until we know M/D vs D/M

                    if (isovar > 12)
                    { 
                        // A first field above 12 cannot be a month; above 31 it can only be the
                        // year of YY_MM_DD, and above 9999 the value is rejected.
                        rval &= ~RawTypeEnum.Date_MM_DD_YY;
                        if (isovar > 31)
                        {
                            if (isovar > 9999)
                            {
                                // beyond range we know about
                                return RawTypeEnum.None;
                            }
                            rval &= ~RawTypeEnum.Date_DD_MM_YY;
                        }
                    }
                    if (sasvar > 12)
                    { 
                        // The second field is the month in DD_MM_YY and YY_MM_DD, so above 12 both
                        // go; above 31 it cannot be the day of MM_DD_YY either.
                        rval &= ~(RawTypeEnum.Date_DD_MM_YY | RawTypeEnum.Date_YY_MM_DD);
                        if (sasvar > 31)
                        {
                            rval &= ~RawTypeEnum.Date_MM_DD_YY;
                        }
                    }
                    // Example: "2024-01-15" keeps only YY_MM_DD, as 2024 rules out both other
                    // orders and 15 is a valid day. "03/04/2020" keeps DD_MM_YY and MM_DD_YY,
                    // which MakeFinalTypeDetermination later settles by culture.
                    if (mvar > 31)
                    {
                        if (mvar > 9999)
                        {
                            // beyond range we know about
                            return RawTypeEnum.None;
                        }
                        else
                        {
                            // a large last value can't be a day
                            rval &= ~RawTypeEnum.Date_YY_MM_DD;
                        }
                    }
                }
            }

            // The flags may include time and DateTime bits from a trailing time alongside the date
            // orders that remain.
            return rval;
        }



        /// <summary>
        /// Trims leading spaces and tabs before checking, as the two-argument form does when passed
        /// true.
        /// </summary>
        private static RawTypeEnum CheckForTime(string value)
        {
            return CheckForTime(value, true);
        }



        /// <summary>
        /// Tests for a time: digits, a separator, digits, then optionally the same separator with
        /// more digits and a '.' fraction, then an optional am/pm letter and trailing blanks. The
        /// separator may be any of a wide set of punctuation, so "1.5" and "3/4" also pass. The
        /// second and third digit groups must be 0..59. Returns Time_12Hr when a marker letter is
        /// present, Time_24Hr otherwise, and None when a part is missing or extra text follows.
        /// </summary>
        private static RawTypeEnum CheckForTime(string value, bool trimLeadingChars)
        {
            int valueLength = value.Length;
            int curPos = 0;
            int startPos = 0;
            string hourString = null;
            string minuteString = null;
            int iVal = -1;
            char ampm = '\0';
            char sep = '\0';

            // The date scanner passes false because the text it hands over already starts at a
            // digit.
            if (trimLeadingChars)
            {
                // trim front of spaces and tabs
                for (; (curPos < valueLength) && ((value[curPos] == ' ') || (value[curPos] == '\t')); curPos++)
                {
                };
            }
            if (curPos >= valueLength)
            {
                return RawTypeEnum.None;
            }

            // get hours

            // if we find '-' it is negative time, and hours is second, negative seconds...
            // we don't care about the negative seconds, so just don't treat it as an error
            if (value[curPos] == '-')
            {
                curPos++;
            }

            startPos = curPos;
            for (; (curPos < valueLength) && (Char.IsDigit(value[curPos])); curPos++)
            {
            }

            // The first digit run must exist and be followed by a separator, so a plain integer
            // such as "12" is not a time.
            if ((startPos == curPos) || (curPos >= valueLength))
            {
                return RawTypeEnum.None;
            }
            // startPos is reused to hold the separator's index in the list; the separator found
            // must be repeated before any third group.
            startPos = ":;<>./?[]{}=+-_()*&^%$#!~".IndexOf(value[curPos]);
            if (startPos == -1)
            {
                return RawTypeEnum.None;
            }
            sep = ":;<>./?[]{}=+-_()*&^%$#!~"[startPos];
            curPos++;
            if (curPos >= valueLength)
            {
                return RawTypeEnum.None;
            }
            startPos = curPos;
            for (; (curPos < valueLength) && Char.IsDigit(value[curPos]); curPos++)
            {
            }
            if (startPos == curPos)
            {
                return RawTypeEnum.None;
            }
            minuteString = value.Substring(startPos, curPos - startPos);
            // The second group must be 0..59: "1.5" passes as a time, "1.75" does not.
            if ((!Int32.TryParse(minuteString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out iVal))
                || (iVal < 0) || (iVal > 59))
            {
                return RawTypeEnum.None;
            }

            // A third group needs the same separator again, as in "12:30:45"; "12:30.45" leaves
            // ".45" unconsumed and is rejected.
            if ((curPos < valueLength) && (value[curPos] == sep))
            {
                // it's time for seconds
                curPos++;
                if (curPos >= valueLength)
                {
                    return RawTypeEnum.None;
                }
                startPos = curPos;
                for (; (curPos < valueLength) && Char.IsDigit(value[curPos]); curPos++)
                {
                }
                if (startPos == curPos)
                {
                    return RawTypeEnum.None;
                }
                hourString = value.Substring(startPos, curPos - startPos);
                if ((!Int32.TryParse(hourString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out iVal))
                    || (iVal < 0) || (iVal > 59))
                {
                    return RawTypeEnum.None;
                }

                // Example: "12:30:45.5" passes.
                if ((curPos < valueLength) && (value[curPos] == '.'))
                {
                    // seconds sep for milliseconds, but we don't care about it, but
                    // at least one millisecond digit is required
                    curPos++;
                    if (curPos >= valueLength)
                    {
                        return RawTypeEnum.None;
                    }
                    startPos = curPos;
                    for (; (curPos < valueLength) && Char.IsDigit(value[curPos]); curPos++)
                    {
                    }
                    if (startPos == curPos)
                    {
                        return RawTypeEnum.None;
                    }
                }
            }

            for (; (curPos < valueLength) && ((value[curPos] == ' ') || (value[curPos] == '\t')); curPos++)
            {
            };
            // get am/pm if exists
            if ((curPos < valueLength) && ("aApP".IndexOf(value[curPos]) != -1))
            {
                ampm = value[curPos];
                curPos++;
                if ((curPos < valueLength) && ("mM".IndexOf(value[curPos]) != -1))
                {
                    curPos++;
                }
            }

            for (; (curPos < valueLength) && ((value[curPos] == ' ') || (value[curPos] == '\t')); curPos++)
            {
            };
            // Anything left after the optional marker and blanks rejects the value, so "12:30 xyz"
            // is not a time.
            if (curPos < valueLength)
            {
                return RawTypeEnum.None;
            }

            // ampm true this time is 12 hr, not true is 24HR
            return (ampm != '\0') ? RawTypeEnum.Time_12Hr : RawTypeEnum.Time_24Hr;
        }



        // you can not compare these to anything but normal numerics in this method, it requires
        // that checking to take place before calling this method
        private static RawTypeEnum MergeNumerics(RawTypeEnum overAllTypes, RawTypeEnum currTypes)
        {
            // Only numeric bits are compared; a column with no numeric bits returns None, which
            // callers turn into String.
            overAllTypes &= RawTypeEnum.Numeric;
            currTypes &= RawTypeEnum.Numeric;

            if (overAllTypes != RawTypeEnum.None)
            {
                // Numeric_None (no separator) fits any reading and leaves the column unchanged. A
                // definite separator replaces an assumed one but conflicts with the opposite
                // definite one: a Numeric_Comma column merged with Numeric_Period gives None.
                switch (currTypes)
                {
                    case RawTypeEnum.Numeric_None:
                        break;
                    case RawTypeEnum.Numeric_Period:
                        if ((overAllTypes & RawTypeEnum.Numeric_Comma) == RawTypeEnum.Numeric_Comma)
                        {
                            overAllTypes = RawTypeEnum.None;
                        }
                        else
                        {
                            overAllTypes = RawTypeEnum.Numeric_Period;
                        }
                        break;
                    case RawTypeEnum.Numeric_Comma:
                        if ((overAllTypes & RawTypeEnum.Numeric_Period) == RawTypeEnum.Numeric_Period)
                        {
                            overAllTypes = RawTypeEnum.None;
                        }
                        else
                        {
                            overAllTypes = RawTypeEnum.Numeric_Comma;
                        }
                        break;
                    // An assumed current separator never overrides a single accumulated separator
                    // flag; it is recorded only when the column so far is Numeric_None. Example: a
                    // Numeric_Period column merged with Numeric_AssumedComma from "1.234" stays
                    // Numeric_Period.
                    case RawTypeEnum.Numeric_AssumedPeriod:
                        switch (overAllTypes)
                        {
                            case RawTypeEnum.Numeric_Period:
                            case RawTypeEnum.Numeric_Comma:
                            case RawTypeEnum.Numeric_AssumedPeriod:
                            case RawTypeEnum.Numeric_AssumedComma:
                                break;
                            default:
                                overAllTypes = RawTypeEnum.Numeric_AssumedPeriod;
                                break;
                        }
                        break;
                    case RawTypeEnum.Numeric_AssumedComma:
                        switch (overAllTypes)
                        {
                            case RawTypeEnum.Numeric_Period:
                            case RawTypeEnum.Numeric_Comma:
                            case RawTypeEnum.Numeric_AssumedPeriod:
                            case RawTypeEnum.Numeric_AssumedComma:
                                break;
                            default:
                                overAllTypes = RawTypeEnum.Numeric_AssumedComma;
                                break;
                        }
                        break;
                    // A current value with no numeric flag, or with several, conflicts.
                    default:
                        overAllTypes = RawTypeEnum.None;
                        break;
                } // end switch(currTypes)
            }

            return overAllTypes;
        }



        /// <summary>
        /// Intersects the date orders of the column and the current value. A separated current
        /// order survives when the column holds it or its compact counterpart; a compact current
        /// order takes the column's separated counterpart when present, otherwise stays compact
        /// when the column has it. Returns None when no order is shared.
        /// </summary>
        private static RawTypeEnum MergeDates(RawTypeEnum overAllTypes, RawTypeEnum currTypes)
        {
			RawTypeEnum rval = RawTypeEnum.None;

            overAllTypes &= RawTypeEnum.Date;
            currTypes &= RawTypeEnum.Date;

            if (overAllTypes != RawTypeEnum.None)
            {
                // A month-word date matches only a column holding that form; otherwise the String
                // flag is returned instead of None, and callers OR it into their result.
                if (currTypes == RawTypeEnum.Date_DDMONYY)
                {
                    if ((overAllTypes & RawTypeEnum.Date_DDMONYY) == RawTypeEnum.Date_DDMONYY)
                    {
                        return RawTypeEnum.Date_DDMONYY;
                    }
                    else
                    {
                        return RawTypeEnum.String;
                    }
                }

                // Example: a column of Date_DDMMYY | Date_MMDDYY from "010299" merged with
                // Date_DD_MM_YY from "25/12/2020" gives Date_DD_MM_YY, so the column moves to the
                // separated order.
                if ((currTypes & RawTypeEnum.Date_DD_MM_YY) == RawTypeEnum.Date_DD_MM_YY)
                {
                    if (((overAllTypes & RawTypeEnum.Date_DD_MM_YY) == RawTypeEnum.Date_DD_MM_YY) ||
                        ((overAllTypes & RawTypeEnum.Date_DDMMYY) == RawTypeEnum.Date_DDMMYY))
                    {
                        rval |= RawTypeEnum.Date_DD_MM_YY;
                    }
                }

                if ((currTypes & RawTypeEnum.Date_MM_DD_YY) == RawTypeEnum.Date_MM_DD_YY)
                {
                    if (((overAllTypes & RawTypeEnum.Date_MM_DD_YY) == RawTypeEnum.Date_MM_DD_YY) ||
                        ((overAllTypes & RawTypeEnum.Date_MMDDYY) == RawTypeEnum.Date_MMDDYY))
                    {
                        rval |= RawTypeEnum.Date_MM_DD_YY;
                    }
                }

                if ((currTypes & RawTypeEnum.Date_YY_MM_DD) == RawTypeEnum.Date_YY_MM_DD)
                {
                    if (((overAllTypes & RawTypeEnum.Date_YY_MM_DD) == RawTypeEnum.Date_YY_MM_DD) ||
                        ((overAllTypes & RawTypeEnum.Date_YYMMDD) == RawTypeEnum.Date_YYMMDD))
                    {
                        rval |= RawTypeEnum.Date_YY_MM_DD;
                    }
                }

                // Example: a Date_DD_MM_YY column merged with compact Date_DDMMYY from "251299"
                // stays Date_DD_MM_YY.
                if ((currTypes & RawTypeEnum.Date_DDMMYY) == RawTypeEnum.Date_DDMMYY)
                {
                    if ((overAllTypes & RawTypeEnum.Date_DD_MM_YY) == RawTypeEnum.Date_DD_MM_YY)
                    {
                        rval |= RawTypeEnum.Date_DD_MM_YY;
                    }
                    else if ((overAllTypes & RawTypeEnum.Date_DDMMYY) == RawTypeEnum.Date_DDMMYY)
                    {
                        rval |= RawTypeEnum.Date_DDMMYY;
                    }
                }

                if ((currTypes & RawTypeEnum.Date_MMDDYY) == RawTypeEnum.Date_MMDDYY)
                {
                    if ((overAllTypes & RawTypeEnum.Date_MM_DD_YY) == RawTypeEnum.Date_MM_DD_YY)
                    {
                        rval |= RawTypeEnum.Date_MM_DD_YY;
                    }
                    else if ((overAllTypes & RawTypeEnum.Date_MMDDYY) == RawTypeEnum.Date_MMDDYY)
                    {
                        rval |= RawTypeEnum.Date_MMDDYY;
                    }
                }

                if ((currTypes & RawTypeEnum.Date_YYMMDD) == RawTypeEnum.Date_YYMMDD)
                {
                    if ((overAllTypes & RawTypeEnum.Date_YY_MM_DD) == RawTypeEnum.Date_YY_MM_DD)
                    {
                        rval |= RawTypeEnum.Date_YY_MM_DD;
                    }
                    else if ((overAllTypes & RawTypeEnum.Date_YYMMDD) == RawTypeEnum.Date_YYMMDD)
                    {
                        rval |= RawTypeEnum.Date_YYMMDD;
                    }
                }

                // If the result holds both compact and separated orders, each compact order is
                // converted to its separated counterpart and the compact bits are cleared.
                if (((rval & RawTypeEnum.Date_Assumed) != RawTypeEnum.None) &&
                    ((rval & RawTypeEnum.Date_Actual) != RawTypeEnum.None))
                {
                    if ((rval & RawTypeEnum.Date_DDMMYY) == RawTypeEnum.Date_DDMMYY)
                    {
                        rval |= RawTypeEnum.Date_DD_MM_YY;
                    }
                    if ((rval & RawTypeEnum.Date_MMDDYY) == RawTypeEnum.Date_MMDDYY)
                    {
                        rval |= RawTypeEnum.Date_MM_DD_YY;
                    }
                    if ((rval & RawTypeEnum.Date_YYMMDD) == RawTypeEnum.Date_YYMMDD)
                    {
                        rval |= RawTypeEnum.Date_YY_MM_DD;
                    }
                    rval &= ~RawTypeEnum.Date_Assumed;
                }
            }
            return rval;
        }



        /// <summary>
        /// The column and the current value must both be exactly Time_12Hr or both exactly
        /// Time_24Hr; any other pairing, including a side with no time bits, gives None.
        /// </summary>
        private static RawTypeEnum MergeTimes(RawTypeEnum overAllTypes, RawTypeEnum currTypes)
        {
            overAllTypes &= RawTypeEnum.Time;
            currTypes &= RawTypeEnum.Time;
            if (!(((currTypes == RawTypeEnum.Time_12Hr) && (overAllTypes == RawTypeEnum.Time_12Hr))
                || ((currTypes == RawTypeEnum.Time_24Hr) && (overAllTypes == RawTypeEnum.Time_24Hr))))
            {
                return RawTypeEnum.None;
            }
            return currTypes;
        }



        /// <summary>
        /// The column and the current value must carry exactly the same single currency flag; any
        /// other pairing, including a side with no currency, gives None.
        /// </summary>
        private static RawTypeEnum MergeCurrencies(RawTypeEnum overAllTypes, RawTypeEnum currTypes)
        {
            overAllTypes &= RawTypeEnum.Currency;
            currTypes &= RawTypeEnum.Currency;
            if (!(((currTypes == RawTypeEnum.Currency_Dollar) && (overAllTypes == RawTypeEnum.Currency_Dollar)) ||
                ((currTypes == RawTypeEnum.Currency_Euro) && (overAllTypes == RawTypeEnum.Currency_Euro)) ||
                ((currTypes == RawTypeEnum.Currency_Pound) && (overAllTypes == RawTypeEnum.Currency_Pound)) ||
                ((currTypes == RawTypeEnum.Currency_Yen) && (overAllTypes == RawTypeEnum.Currency_Yen))))
            {
                return RawTypeEnum.None;
            }

            return currTypes;
        }



        /// <summary>
        /// Holds only the space character for the final emptiness test in GetRawDataType, so tabs
        /// are not trimmed there.
        /// </summary>
        private static char[] spaces = { ' ' };


        /// <summary>
        /// Bit flags in groups: each group has a mask member (Numeric, Date, Time, Currency)
        /// covering its single flags, and the code tests a group with (value &amp; mask) != None.
        /// Numeric_None (0x2) means digits with no '.' or ',' and is distinct from None (0), which
        /// means not recognised.
        /// </summary>
        [Flags]
		public enum RawTypeEnum
		{
            None                    =           0,
            String                  =           0x00000001,
            Numeric                 =           0x0000003e,
            /// <summary>
            /// Numeric_Actual covers Numeric_None, Numeric_Period and Numeric_Comma;
            /// Numeric_Assumed covers the two readings taken from a lone separator.
            /// </summary>
            Numeric_Actual          =           0x0000000e,
            Numeric_Assumed         =           0x00000030,
            Numeric_None            =           0x00000002,
            Numeric_Period          =           0x00000004,
            Numeric_Comma           =           0x00000008,
            Numeric_AssumedPeriod   =           0x00000010,
            Numeric_AssumedComma    =           0x00000020,

            Date                    =           0x00007f00,
            /// <summary>
            /// Date_Actual covers the three separated orders and the month-word form; Date_Assumed
            /// covers the three compact orders.
            /// </summary>
            Date_Actual             =           0x00000f00,
            Date_Assumed            =           0x00007000,

            /// <summary>
            /// Separated orders; scanning a separated date starts with all of Date_Actual set and
            /// clears the orders the fields rule out.
            /// </summary>
            Date_DD_MM_YY           =           0x00000100,
            Date_MM_DD_YY           =           0x00000200,
            Date_YY_MM_DD           =           0x00000400,
            Date_DDMONYY            =           0x00000800,
            /// <summary>
            /// Compact orders for 6- or 8-digit runs; MergeDates and MakeFinalTypeDetermination
            /// turn them into the separated orders.
            /// </summary>
            Date_DDMMYY             =           0x00001000,
            Date_MMDDYY             =           0x00002000,
            Date_YYMMDD             =           0x00004000,

            Time                    =           0x00030000,
            Time_12Hr               =           0x00010000,
            Time_24Hr               =           0x00020000,

            /// <summary>
            /// Marks a date followed by a time in one value and is set together with one of the
            /// Time flags.
            /// </summary>
            DateTime                =           0x00100000,

            /// <summary>
            /// Covers the four currency symbol flags; at most one is set by the number scanner.
            /// </summary>
            Currency                =           0x0f000000,
            Currency_Dollar         =           0x01000000,
            Currency_Euro           =           0x02000000,
            Currency_Yen            =           0x04000000,
            Currency_Pound          =           0x08000000,
		}

	}

}
