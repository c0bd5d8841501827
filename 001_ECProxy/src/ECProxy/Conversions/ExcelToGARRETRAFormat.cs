using System;

namespace GARRETRA.EC.Format
{
	/// <summary>
	/// Maps Excel number-format strings to a GARRETRA format name, width and decimal count, plus a
	/// category for the number.
	/// </summary>
	public class ExcelToGARRETRAFormat
	{
		#region Methods

		/// <summary>
		/// Only the first section of a multi-section format is converted. The returned class
		/// separates currency, date, time, date-time and plain numbers.
		/// </summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower" )]
		/// <summary>
		/// This method will convert the excel format and return a GARRETRA format
		/// </summary>
		/// <param name="excelFormat">excel format as string</param>
		/// <param name="garretraFormat">a GARRETRAFormat object</param>
		/// <param name="formatClass">excel format class type</param>
		/// <returns>Format type, not found for unfound conversion</returns>
		public static ExcelFormatType ConvertExcelFormat( string excelFormat, out GARRETRAFormat garretraFormat, out ExcelFormatClassType formatClass )
		{
			ExcelFormatType type = ExcelFormatType.NotFound;
			formatClass = ExcelFormatClassType.Other;
			// Null input throws here. All later tests compare against lowercase letters.
			excelFormat = excelFormat.Trim().ToLower(); //note: English culture
			int localeid = 0;
			bool hasParenths = false;
			string sasformatStr;
			int width = 0, d = 0;

			// Fetch only the positive format
			int index = excelFormat.IndexOf( ';' );
			if ( index != -1 )
			{
				if ( excelFormat.IndexOf( '"', 0, index ) == -1 )
				{
					// hasParenths looks at every section after the first ';'. So "#,##0;(#,##0)"
					// keeps "#,##0" and later maps to NEGPAREN, because that check comes before
					// the comma check.
					hasParenths = ( excelFormat.IndexOf( '(', index ) != -1 ? true : false );
					excelFormat = excelFormat.Substring( 0, index );
				}
				else
				{
					bool process = false;

					// If the first ';' comes after a quoted section, this
					// implies that only one format is specified (given that only
					// this type of format translates to GARRETRA correctly currently)
					int text = excelFormat.IndexOf( '"' );
					while ( !process )
					{
						text = excelFormat.IndexOf( '"', text + 1 );
						// Each pass pairs a closing quote with the next opening quote. A ';' found
						// before that next opening quote lies outside quoted text and ends the
						// positive section. If no ';' follows the last closing quote, the whole
						// string is kept and hasParenths stays false.
						index = excelFormat.IndexOf( ';', text + 1 );
						text = excelFormat.IndexOf( '"', text + 1 );
						if ( index == -1 )
							break;
						if ( text == -1 || index < text )
							process = true;
					}
					if ( process )
					{
						hasParenths = ( excelFormat.IndexOf( '(', index ) != -1 ? true : false );
						excelFormat = excelFormat.Substring( 0, index );
					}
				}
			}

			while ( excelFormat.IndexOf( '[' ) != -1 )
			{
				int start = excelFormat.IndexOf( '[' );
				// The block is cut from the string before it is inspected, so later checks never
				// see bracket text. If the first ']' does not come after the first '[', the length
				// is negative and Substring throws.
				string attrib = excelFormat.Substring( start + 1, excelFormat.IndexOf( ']' ) - start - 1 );
				excelFormat = excelFormat.Substring( 0, start ) + excelFormat.Substring( start + attrib.Length + 2 );

				// Ignore comparison expressions
				if ( attrib.StartsWith( ">" ) || attrib.StartsWith( "<" ) || attrib.StartsWith( "=" ) )
					continue;

				// Locale start with $-
				if ( attrib.StartsWith( "$-" ) )
				{
					attrib = attrib.Substring( 2 );
					if ( attrib.Length > 4 )
						attrib = attrib.Substring( attrib.Length - 4 );
					// The last four characters are read as hex, e.g. "[$-407]" gives 0x407 = 1031,
					// the German (Standard) case below. A failed parse sets localeid to 0, so the
					// default DATE/DATETIME names are used. A later locale block replaces an
					// earlier one.
					int.TryParse( attrib, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.NumberFormatInfo.CurrentInfo, out localeid );
				}
				// If there is EURO or YEN symbol in attrib, treat it as such
				else if ( attrib.IndexOf( '¥' ) != -1 )
				{
					formatClass = ExcelFormatClassType.Currency;
					sasformatStr = "YEN";
					width = 17;
					d = GetDecimalPlaces( excelFormat );
					// Yen keeps either 0 or exactly 2 decimals: "¥#,##0.000" gives d = 2 and width
					// 17 + 3 = 20.
					if ( 0 != d )
					{
						d = 2;
						width += d + 1;
					}
					type = ExcelFormatType.Standard;

					garretraFormat = new GARRETRAFormat( sasformatStr, width, d );

					// A currency symbol inside a bracket ends the conversion at once; later
					// bracket blocks and the locale switch are skipped.
					return type;
				}
				else if ( attrib.IndexOf( '€' ) != -1 )
				{
					formatClass = ExcelFormatClassType.Currency;
					sasformatStr = "EURO";
					width = 17;
					d = GetDecimalPlaces( excelFormat );
					// Euro and dollar keep the counted decimals, e.g. "0.000" gives width 17 + 4 =
					// 21.
					if ( 0 != d )
						width += d + 1;
					type = ExcelFormatType.Standard;

					garretraFormat = new GARRETRAFormat( sasformatStr, width, d );

					return type;
				}
				// Check if it is really a dollar sign (and not an escaped one)
				else if ( attrib.IndexOf( "$$" ) != -1 )
				{
					formatClass = ExcelFormatClassType.Currency;
					sasformatStr = "DOLLAR";
					width = 17;
					d = GetDecimalPlaces( excelFormat );
					if ( 0 != d )
						width += d + 1;
					type = ExcelFormatType.Standard;

					garretraFormat = new GARRETRAFormat( sasformatStr, width, d );

					return type;
				}
			}

			// Check for dates/times and overwrite the default
			if ( excelFormat.IndexOf( '$' ) != -1 )
			{
				formatClass = ExcelFormatClassType.Currency;
				sasformatStr = "DOLLAR";
				width = 17;
				d = GetDecimalPlaces( excelFormat );
				if ( 0 != d )
					width += d + 1;
				type = ExcelFormatType.Standard;
			}
			else if ( excelFormat.IndexOf( '¥' ) != -1 )
			{
				formatClass = ExcelFormatClassType.Currency;
				sasformatStr = "YEN";
				width = 17;
				d = GetDecimalPlaces( excelFormat );
				if ( 0 != d )
				{
					d = 2;
					width += d + 1;
				}
				type = ExcelFormatType.Standard;
			}
			else if ( excelFormat.IndexOf( '€' ) != -1 )
			{
				formatClass = ExcelFormatClassType.Currency;
				sasformatStr = "EURO";
				width = 17;
				d = GetDecimalPlaces( excelFormat );
				if ( 0 != d )
					width += d + 1;
				type = ExcelFormatType.Standard;
			}
			else if ( RemoveQuotedText( excelFormat ).IndexOfAny( new char[] { 'y', 'm', 'd', 'h', 's' } ) != -1 )
			{
				// No year or day part means a time format
				if ( RemoveQuotedText( excelFormat ).IndexOfAny( new char[] { 'y', 'd' } ) == -1 )
				{
					formatClass = ExcelFormatClassType.Time;
					// These checks read the full string, quoted text included. "am" matches an
					// "am/pm" marker; without 'h' only minutes and seconds remain, and without 's'
					// only hours and minutes.
					if ( excelFormat.IndexOf( "am" ) != -1 )
					{
						sasformatStr = "TIMEAMPM";
						width = 11;
					}
					else if ( excelFormat.IndexOf( 'h' ) == -1 )
					{
						sasformatStr = "MMSS";
						width = 5;
					}
					else if ( excelFormat.IndexOf( 's' ) == -1 )
					{
						sasformatStr = "HHMM";
						width = 5;
					}
					else
					{
						sasformatStr = "TIME";
						width = 8;
					}

					// Fractional seconds widen the field, e.g. "hh:mm:ss.00" gives TIME with d = 2
					// and width 8 + 3 = 11.
					d = GetDecimalPlaces( excelFormat );
					if ( 0 != d )
					{
						width += d + 1;
					}

					type = ExcelFormatType.Standard;
				}
				else
				{
					string dateFormat = "DATE";
					string dateTimeFormat = "DATETIME";
					// localeid is 0 unless a "[$-...]" block parsed. Unlisted ids and the cases
					// that only break keep DATE and DATETIME.
					switch ( localeid )
					{
						// Afrikaans (South Africa)
						case 1078:
							dateFormat = "AFRDFDE";
							dateTimeFormat = "AFRDFDT";
							break;

						// Catalan
						case 1027:
							dateFormat = "CATDFDE";
							dateTimeFormat = "CATDFDT";
							break;

						// Croatian
						case 1050:
							dateFormat = "CRODFDE";
							dateTimeFormat = "CRODFDT";
							break;

						// Czech
						case 1029:
							dateFormat = "CSYDFDE";
							dateTimeFormat = "CSYDFDT";
							break;

						// Danish
						case 1030:
							dateFormat = "DANDFDE";
							dateTimeFormat = "DANDFDT";
							break;

						// German (Swiss)
						case 2055:
							dateFormat = "DESDFDE";
							dateTimeFormat = "DESDFDT";
							break;

						// German (Standard)
						case 1031:
							dateFormat = "DEUDFDE";
							dateTimeFormat = "DEUDFDT";
							break;

						// English (United Kingdom)
						case 2057:
						// English (Canada)
						case 4105:
							dateFormat = "ENGDFDE";
							dateTimeFormat = "ENGDFDT";
							break;

						// Spanish (Modern)
						case 3082:
							dateFormat = "ESPDFDE";
							dateTimeFormat = "ESPDFDT";
							break;

						// French (Standard)
						case 1036:
						// French (Canada)
						case 3084:
							dateFormat = "FRADFDE";
							dateTimeFormat = "FRADFDT";
							break;

						// French (Swiss)
						case 4108:
							dateFormat = "FRSDFDE";
							dateTimeFormat = "FRSDFDT";
							break;

						// Finnish
						case 1035:
							dateFormat = "FINDFDE";
							dateTimeFormat = "FINDFDT";
							break;

						// Hebrew
						case 1037:
						// Arabic (Lebanon)
						case 12289:
						// Arabic (U.A.E.)
						case 14337:
						// Persian
						case 1065:
						// Arabic (Saudi_Arabia)
						case 1025:
						// Arabic (Oman)
						case 8193:
						// Arabic (Kuwait)
						case 13313:
						// Arabic (Qatar)
						case 16385:
						// Arabic (Jordan)
						case 11265:
						// Arabic (Bahrain)
						case 15361:
						// Arabic (Algeria)
						case 5121:
						// Arabic (Syria)
						case 10241:
						// Arabic (Libya)
						case 4097:
						// Arabic (Iraq)
						case 2049:
						// Arabic (Egypt)
						case 3073:
						// Arabic (Yemen)
						case 9217:
						// Urdu
						case 1056:
						// Arabic (Tunisia)
						case 7169:
						// Arabic (Morocco)
						case 6145:
							break;

						// Hungarian
						case 1038:
							dateFormat = "HUNDFDE";
							dateTimeFormat = "HUNDFDT";
							break;

						// Italian
						case 1040:
							dateFormat = "ITADFDE";
							dateTimeFormat = "ITADFDT";
							break;

						// Japanese
						case 1041:
							dateFormat = "JNENGO";
							dateTimeFormat = "JNENGOT";
							break;

						// Macedonian
						case 1071:
							dateFormat = "MACDFDE";
							dateTimeFormat = "MACDFDT";
							break;

						// Dutch (Standard)
						case 1043:
							dateFormat = "NLDDFDE";
							dateTimeFormat = "NLDATMAP";
							break;

						// Norwegian (Bokmål)
						case 1044:
							dateFormat = "NORDFDE";
							dateTimeFormat = "NORDFDT";
							break;

						// Polish
						case 1045:
							dateFormat = "POLDFDE";
							dateTimeFormat = "POLDFDT";
							break;

						// Portuguese (Standard)
						case 2070:
						// Portuguese (Brazil)
						case 1046:
							dateFormat = "PTGDFDE";
							dateTimeFormat = "PTGDFDT";
							break;

						// Russian
						case 1049:
							dateFormat = "RUSDFDE";
							dateTimeFormat = "RUSDFDT";
							break;

						// Slovenian
						case 1051:
							dateFormat = "SLODFDE";
							dateTimeFormat = "SLODFDT";
							break;

						// Swedish
						case 1053:
							dateFormat = "SVEDFDE";
							dateTimeFormat = "SVEDFDT";
							break;

						// Thai
						case 1054:
						// Turkish
						case 1055:
							break;
					}

					// Any 'h' or 's' makes it a date-time; a plain date keeps d = 0 and width 9.
					if ( excelFormat.IndexOfAny( new char[] { 'h', 's' } ) != -1 )
					{
						formatClass = ExcelFormatClassType.DateTime;
						sasformatStr = dateTimeFormat;
						width = 18;
						d = GetDecimalPlaces( excelFormat );
						if ( 0 != d )
						{
							width += d + 1;
						}
						type = ExcelFormatType.Standard;
					}
					else
					{
						formatClass = ExcelFormatClassType.Date;
						sasformatStr = dateFormat;
						width = 9;
						type = ExcelFormatType.Standard;
					}
				}
			}
			// Else, run additional case checks.
			else
			{
				// Normal case.
				formatClass = ExcelFormatClassType.Normal;
				type = ExcelFormatType.Standard;

				// Percent
				if ( excelFormat.EndsWith( "%" ) )
				{
					sasformatStr = "PERCENT";
					width = 0;
					// Counts leading zeros; the loop always stops at the trailing '%' at the
					// latest, so indexing stays in range. "0.00%" gives 1, raised to 3, then 3 + 3
					// + 2 + 1 = 9; "000%" gives 3 + 3 = 6.
					while ( excelFormat[ width ] == '0' ) { width++; }
					if ( width == 0 || width == 1 )
						width = 3;
					d = GetDecimalPlaces( excelFormat );
					width = 3 + width + d + ( d > 0 ? 1 : 0 );
				}
				// Floating point notation
				else if ( excelFormat == "general" || excelFormat == "0" || excelFormat.StartsWith( "0." ) )
				{
					sasformatStr = "F";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// Exponent notation
				else if ( excelFormat.IndexOf( 'e' ) != -1 )
				{
					sasformatStr = "E";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// Parenthesis for negative numbers
				else if ( hasParenths )
				{
					sasformatStr = "NEGPAREN";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// US Social Security Number
				else if ( "000-00-0000" == excelFormat )
				{
					sasformatStr = "SSN";
					width = 11;
				}
				// Thousands separators
				else if ( excelFormat.IndexOf( ',' ) != -1 )
				{
					sasformatStr = "COMMA";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// Zero-filled digits
				else if ( excelFormat.StartsWith( "00" ) )
				{
					sasformatStr = "Z";
					d = GetDecimalPlaces( excelFormat );
					// Width is the whole format length, e.g. "00.00" gives Z with d = 2 and width
					// 5.
					width = excelFormat.Length;
				}
				else
				{
					// Unmatched formats, including an empty string, return NotFound with an empty
					// name and width 0.
					sasformatStr = string.Empty;
					width = 0;
					d = 0;
					type = ExcelFormatType.NotFound;
				}
			}
			garretraFormat = new GARRETRAFormat( sasformatStr, width, d );

			return type;
		}

		/// <summary>
		/// This method will convert the excel format and return a GARRETRA format
		/// </summary>
		/// <param name="excelFormat">excel format as string</param>
		/// <param name="garretraInformat">a GARRETRAFormat object</param>
		/// <param name="formatClass">excel format class type</param>
		/// <returns>Format type, not found for unfound conversion</returns>
		[System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.ToLower" )]
		public static ExcelFormatType ConvertExcelInformat( string excelFormat, out GARRETRAFormat garretraInformat, out ExcelFormatClassType formatClass )
		{
			// Parses the format exactly as ConvertExcelFormat does but picks informat names. Date
			// names do not depend on the locale, every time is TIME, parenthesised negatives and
			// the SSN pattern read as COMMA, and zero-filled digits read as BEST.
			ExcelFormatType type = ExcelFormatType.NotFound;
			formatClass = ExcelFormatClassType.Other;
			excelFormat = excelFormat.Trim().ToLower(); //note: English culture
			int localeid = 0;
			bool hasParenths = false;
			string sasinformatStr;
			int width = 0, d = 0;

			// Fetch only the positive format
			int index = excelFormat.IndexOf( ';' );
			if ( index != -1 )
			{
				if ( excelFormat.IndexOf( '"', 0, index ) == -1 )
				{
					hasParenths = ( excelFormat.IndexOf( '(', index ) != -1 ? true : false );
					excelFormat = excelFormat.Substring( 0, index );
				}
				else
				{
					bool process = false;

					// If the first ';' comes after a quoted section, this
					// implies that only one format is specified (given that only
					// this type of format translates to GARRETRA correctly currently)
					int text = excelFormat.IndexOf( '"' );
					while ( !process )
					{
						text = excelFormat.IndexOf( '"', text + 1 );
						index = excelFormat.IndexOf( ';', text + 1 );
						text = excelFormat.IndexOf( '"', text + 1 );
						if ( index == -1 )
							break;
						if ( text == -1 || index < text )
							process = true;
					}
					if ( process )
					{
						hasParenths = ( excelFormat.IndexOf( '(', index ) != -1 ? true : false );
						excelFormat = excelFormat.Substring( 0, index );
					}
				}
			}

			while ( excelFormat.IndexOf( '[' ) != -1 )
			{
				int start = excelFormat.IndexOf( '[' );
				string attrib = excelFormat.Substring( start + 1, excelFormat.IndexOf( ']' ) - start - 1 );
				excelFormat = excelFormat.Substring( 0, start ) + excelFormat.Substring( start + attrib.Length + 2 );

				// Ignore comparison expressions
				if ( attrib.StartsWith( ">" ) || attrib.StartsWith( "<" ) || attrib.StartsWith( "=" ) )
					continue;

				// Locale start with $-
				if ( attrib.StartsWith( "$-" ) )
				{
					attrib = attrib.Substring( 2 );
					if ( attrib.Length > 4 )
						attrib = attrib.Substring( attrib.Length - 4 );
					int.TryParse( attrib, System.Globalization.NumberStyles.AllowHexSpecifier, System.Globalization.NumberFormatInfo.CurrentInfo, out localeid );
				}
				// If there is EURO or YEN symbol in attrib, treat it as such
				else if ( attrib.IndexOf( '¥' ) != -1 )
				{
					formatClass = ExcelFormatClassType.Currency;
					sasinformatStr = "YEN";
					width = 17;
					d = GetDecimalPlaces( excelFormat );
					if ( d != 0 )
					{
						d = 2;
						width += d + 1;
					}
					type = ExcelFormatType.Standard;

					garretraInformat = new GARRETRAFormat( sasinformatStr, width, d );

					return type;
				}
				else if ( attrib.IndexOf( '€' ) != -1 )
				{
					formatClass = ExcelFormatClassType.Currency;
					sasinformatStr = "EURO";
					width = 17;
					d = GetDecimalPlaces( excelFormat );
					if ( 0 != d )
						width += d + 1;
					type = ExcelFormatType.Standard;

					garretraInformat = new GARRETRAFormat( sasinformatStr, width, d );

					return type;
				}
				// Check if it is really a dollar sign (and not an escaped one)
				else if ( attrib.IndexOf( "$$" ) != -1 )
				{
					formatClass = ExcelFormatClassType.Currency;
					sasinformatStr = "DOLLAR";
					width = 17;
					d = GetDecimalPlaces( excelFormat );
					if ( 0 != d )
						width += d + 1;
					type = ExcelFormatType.Standard;

					garretraInformat = new GARRETRAFormat( sasinformatStr, width, d );

					return type;
				}
			}

			// Check for dates/times and overwrite the default
			if ( excelFormat.IndexOf( '$' ) != -1 )
			{
				formatClass = ExcelFormatClassType.Currency;
				sasinformatStr = "DOLLAR";
				width = 17;
				d = GetDecimalPlaces( excelFormat );
				if ( 0 != d )
					width += d + 1;
				type = ExcelFormatType.Standard;
			}
			else if ( excelFormat.IndexOf( '¥' ) != -1 )
			{
				formatClass = ExcelFormatClassType.Currency;
				sasinformatStr = "YEN";
				width = 17;
				d = GetDecimalPlaces( excelFormat );
				if ( d != 0 )
				{
					d = 2;
					width += d + 1;
				}
				type = ExcelFormatType.Standard;
			}
			else if ( excelFormat.IndexOf( '€' ) != -1 )
			{
				formatClass = ExcelFormatClassType.Currency;
				sasinformatStr = "EURO";
				width = 17;
				d = GetDecimalPlaces( excelFormat );
				if ( 0 != d )
					width += d + 1;
				type = ExcelFormatType.Standard;
			}
			else if ( RemoveQuotedText( excelFormat ).IndexOfAny( new char[] { 'y', 'm', 'd', 'h', 's' } ) != -1 )
			{
				// No year or day part means a time format
				if ( RemoveQuotedText( excelFormat ).IndexOfAny( new char[] { 'y', 'd' } ) == -1 )
				{
					formatClass = ExcelFormatClassType.Time;
					sasinformatStr = "TIME";
					// Width 11 holds with or without am/pm; fractional seconds add d + 1.
					width = 11;
					d = GetDecimalPlaces( excelFormat );
					if ( 0 != d )
					{
						width += d + 1;
					}
					type = ExcelFormatType.Standard;
				}
				else
				{
					string dateFormat = "DATE";
					string dateTimeFormat = "DATETIME";

					if ( excelFormat.IndexOfAny( new char[] { 'h', 's' } ) != -1 )
					{
						formatClass = ExcelFormatClassType.DateTime;
						sasinformatStr = dateTimeFormat;
						width = 18;
						d = GetDecimalPlaces( excelFormat );
						if ( 0 != d )
						{
							width += d + 1;
						}
						type = ExcelFormatType.Standard;
					}
					else
					{
						formatClass = ExcelFormatClassType.Date;
						sasinformatStr = dateFormat;
						width = 9;
						type = ExcelFormatType.Standard;
					}
				}
			}
			// Else, run additional case checks.
			else
			{
				// Normal case.
				formatClass = ExcelFormatClassType.Normal;
				type = ExcelFormatType.Standard;

				// Percent
				if ( excelFormat.EndsWith( "%" ) )
				{
					sasinformatStr = "PERCENT";
					width = 0;
					while ( excelFormat[ width ] == '0' ) { width++; }
					if ( width == 0 || width == 1 )
						width = 3;
					d = GetDecimalPlaces( excelFormat );
					width = 3 + width + d + ( d > 0 ? 1 : 0 );
				}
				// Floating point notation
				else if ( excelFormat == "general" || excelFormat == "0" || excelFormat.StartsWith( "0." ) )
				{
					sasinformatStr = "F";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// Exponent notation
				else if ( excelFormat.IndexOf( 'e' ) != -1 )
				{
					sasinformatStr = "E";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// Parenthesis for negative numbers
				else if ( hasParenths )
				{
					sasinformatStr = "COMMA";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// US Social Security Number
				else if ( "000-00-0000" == excelFormat )
				{
					sasinformatStr = "COMMA";
					width = 11;
				}
				// Thousands separators
				else if ( excelFormat.IndexOf( ',' ) != -1 )
				{
					sasinformatStr = "COMMA";
					width = 12;
					d = GetDecimalPlaces( excelFormat );
				}
				// Zero-filled digits
				else if ( excelFormat.StartsWith( "00" ) )
				{
					sasinformatStr = "BEST";
					d = GetDecimalPlaces( excelFormat );
					width = excelFormat.Length;
				}
				else
				{
					sasinformatStr = string.Empty;
					width = 0;
					d = 0;
					type = ExcelFormatType.NotFound;
				}
			}

			garretraInformat = new GARRETRAFormat( sasinformatStr, width, d );

			return type;
		}

		/// <summary>
		/// Return the number of decimal characters in the format
		/// </summary>
		/// <param name="excelFormat">Excel format</param>
		/// <returns>Number of decimal characters in the format</returns>
		private static int GetDecimalPlaces( string excelFormat )
		{
			int numDecimal = 0;
			int i = excelFormat.IndexOf( '.' );
			if ( i != -1 )
			{
				// Only '0' placeholders right after the first '.' count, e.g. "0.00" gives 2,
				// "#,##0.0#" gives 1, and no '.' gives 0. That '.' may sit inside quoted text.
				while ( ++i < excelFormat.Length && excelFormat[ i ] == '0' )
					numDecimal++;
			}
			return numDecimal;
		}

		/// <summary>
		/// Return the format without its quoted literal text
		/// </summary>
		/// <param name="excelFormat">Excel format</param>
		/// <returns>Format without quoted sections</returns>
		private static string RemoveQuotedText( string excelFormat )
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			bool quoted = false;
			foreach ( char c in excelFormat )
			{
				// Every '"' toggles the state, so an unmatched quote drops the rest of the string;
				// e.g. 0 "days" becomes "0 ".
				if ( c == '"' )
					quoted = !quoted;
				else if ( !quoted )
					result.Append( c );
			}
			return result.ToString();
		}

		/// <summary>
		/// This method will return a FormatClass, taking the excelFormat as input
		/// </summary>
		/// <param name="excelFormat">The excel format string</param>
		/// <returns>ExcelFormatClassType</returns>
		public ExcelFormatClassType GetFormatClass( string excelFormat )
		{
			// Must check for the format of the date values collectively.
			// Otherwise, it will always resolve the format to be a date type.
			string unquoted = RemoveQuotedText( excelFormat );
			// Unlike the converters, this neither lowercases nor trims, so both letter cases are
			// tested. "[$-" is rewritten so a locale tag is not read as a dollar sign, e.g.
			// "[$-409]d/m/yyyy" is a Date.
			if ( excelFormat.Replace( "[$-", "[" ).IndexOf( '$' ) != -1 )
			{
				return ExcelFormatClassType.Currency;
			}
			else if ( unquoted.IndexOfAny( new char[] { 'y', 'Y', 'm', 'M', 'd', 'D', 'h', 'H', 's', 'S' } ) != -1 )
			{
				// Year or day together with hour or second is a date-time; year or day alone is a
				// date; only m, h or s is a time.
				if ( unquoted.IndexOfAny( new char[] { 'y', 'Y', 'd', 'D' } ) != -1 &&
					unquoted.IndexOfAny( new char[] { 'h', 'H', 's', 'S' } ) != -1 )
				{
					return ExcelFormatClassType.DateTime;
				}
				else if ( unquoted.IndexOfAny( new char[] { 'y', 'Y', 'd', 'D' } ) != -1 )
				{
					return ExcelFormatClassType.Date;
				}
				else
				{
					return ExcelFormatClassType.Time;
				}
			}
			return ExcelFormatClassType.Normal;
		}
		#endregion
	}
}
