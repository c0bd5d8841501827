using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace GARRETRA.EC
{
	/// <summary>
	/// A collection of utility functions.
	/// </summary>
	public static class UtilityFunctions
	{
		#region GARRETRA functions

		/// <summary>
		/// Pads a text string with single quote marks. Any single quotes embedded in the text string are doubled.
		/// The text string is also padded if it contains one or more characters that are not a-z, A-Z, 0-9 or underscore, 
		/// also if the string starts with a numeric. The string may optionally be followed by an 'n' after the closing quote.
		/// </summary>
		/// <param name="Text">The text to pad.</param>
		/// <param name="NoTrailingN">If false, appends an 'n' after the closing quote.</param>
		/// <param name="UseDoubleQuotes">If true will use double quotes (") instead of single quotes (').</param>
		/// <returns>The padded text.</returns>
		public static string GARRETRAValidLiteral(string Text, bool NoTrailingN, bool UseDoubleQuotes)
		{
			char Quote = UseDoubleQuotes ? '"': '\'';
			// Capacity guess for the usual growth from quoting and doubling, e.g. 40 chars -> 60.
			// The builder grows past it if needed.
			StringBuilder sbValidLiteral = new StringBuilder("", Text.Length * 5 / 4 + 10); // fudge
			bool Pad = false;
			char c;
			int NextChar;
			string s;

			// Don't pad the empty string: 
			s = Text;
			// Whitespace-only text gives "". Any other text is used untrimmed, so a leading or
			// trailing space forces quoting. Text must not be null.
			if (s.Trim().Length == 0)
				return "";

			s = Text;
			NextChar = 0;
			c = s.Substring(NextChar, 1)[0];
			// A leading digit forces quoting even when every character is valid, e.g. 1abc ->
			// '1abc'n.
			if (c >= '0' && c <= '9')
				Pad = true;

            while (NextChar < s.Length)
            {
                c = s.Substring(NextChar, 1)[0];
                if ( !(c >= 'A' && c <= 'Z') &&
                    !(c >= 'a' && c <= 'z') &&
                    !(c >= '0' && c <= '9') &&
                    c != '_')
                {
                    Pad = true;
                }

                // Only the chosen quote is doubled. A quote character also fails the
                // name-character test, so doubling only ever happens inside an output that gets
                // quoted. For example, it's -> 'it''s'n.
                if (c == Quote)
                {
                    sbValidLiteral.Append(Quote.ToString() + Quote.ToString());
                }
                else
                {
                    sbValidLiteral.Append(c);
                }

                NextChar++;
            }

            if (Pad)
            {
                return Quote.ToString() +
                    sbValidLiteral.ToString() + Quote.ToString() +
                    (NoTrailingN ? String.Empty : "n");
            }
            else
            {
                return sbValidLiteral.ToString();
            }
        }


        /// <summary>
        /// Pads a text string with single quote marks. Any single quotes embedded in the text string are doubled.
        /// The text string is also padded if it contains one or more characters that are not a-z, A-Z, 0-9 or underscore, 
        /// also if the string starts with a numeric. The string may optionally be followed by an 'n' after the closing quote.
        /// </summary>
        /// <param name="Text">The text to pad.</param>
        /// <param name="NoTrailingN">If false, appends an 'n' after the closing quote.</param>
        /// <returns>The padded text.</returns>
        public static string GARRETRAValidLiteral(string Text, bool NoTrailingN)
		{
			return GARRETRAValidLiteral(Text, NoTrailingN, false);
		}

        /// <summary>
        /// Pads a text string with single quote marks. Any single quotes embedded in the text string are doubled.
        /// The text string is also padded if it contains one or more characters that are not a-z, A-Z, 0-9 or underscore, 
        /// also if the string starts with a numeric.
        /// </summary>
        /// <param name="Text">The text to pad.</param>
        /// <returns>The padded text.</returns>
        public static string GARRETRAValidLiteral(string Text)
		{
			return GARRETRAValidLiteral(Text, false);
		}

        /// <summary>
        /// Creates a valid GARRETRA name from a given name. Any invalid characters are 
        /// replaced by underscores.
        /// </summary>
        /// <param name="Name">The name to validate.</param>
        /// <param name="MaxLen">The maximum permitted length of the name.</param>
        /// <returns>The valid name; a string of length zero if a valid name could not be created.</returns>
		public static string GetValidGARRETRAName(string Name, int MaxLen)
		{
			int NextChar;
			StringBuilder sbValidName = new StringBuilder("", 64);
			string Temp;

			Temp = Name.Trim();

			// Pass empty string through unchanged:
			if (String.IsNullOrEmpty(Temp))
				return String.Empty;

			NextChar = 0;
			// A leading digit gets an underscore in front rather than being replaced, e.g. "1abc"
			// -> "_1abc".
			if (Temp[NextChar] >= '0' && Temp[NextChar] <= '9')
				sbValidName.Append("_");

			while (NextChar < Temp.Length)
			{
				if (Temp[NextChar] >= 'A' && Temp[NextChar] <= 'Z' || 
					Temp[NextChar] >= 'a' && Temp[NextChar] <= 'z' ||
					Temp[NextChar] >= '0' && Temp[NextChar] <= '9' ||
					Temp[NextChar] == '_')
				{
					sbValidName.Append(Temp[NextChar]);
				}
				else
				{
					// Each invalid character becomes one underscore, e.g. "a b-c" -> "a_b_c".
					sbValidName.Append("_");
				}

				NextChar++;
			}

			// Truncation happens after the underscore prefix, so MaxLen counts it. A MaxLen of 0
			// gives "".
			if (sbValidName.Length > MaxLen)
			{
				sbValidName.Length = MaxLen;
			}

			return sbValidName.ToString();
		}

        /// <summary>
        /// Creates a valid GARRETRA name from a given name. Any invalid characters are 
        /// replaced by underscores.
        /// </summary>
        /// <param name="Name">The name to validate.</param>
        /// <returns>The valid name.</returns>
		public static string GetValidGARRETRAName(string Name)
		{
			// 32 is the default maximum name length.
			return GetValidGARRETRAName(Name, 32);
		}

        /// <summary>
        /// Determines whether a name is a valid GARRETRA name.
        /// </summary>
        /// <param name="Name">The name to validate.</param>
        /// <param name="MaxLen">The maximum permitted length of the name.</param>
        /// <returns>True if <paramref name="Name"/> is a valid GARRETRA name; false otherwise.</returns>
        public static bool IsValidGARRETRAName(string Name, int MaxLen)
        {
            string Temp;

            // Surrounding spaces are ignored, and the length limit applies to the trimmed name.
            Temp = Name.Trim();

            if (Temp.Length == 0)
                return false;

            if (Temp.Length > MaxLen)
                return false;

            int NextChar;
            NextChar = 0;
            if (Temp[NextChar] >= '0' && Temp[NextChar] <= '9')
                return false;

            while (NextChar < Temp.Length)
            {
                if (!(Temp[NextChar] >= 'A' && Temp[NextChar] <= 'Z') &&
                    !(Temp[NextChar] >= 'a' && Temp[NextChar] <= 'z') &&
                    !(Temp[NextChar] >= '0' && Temp[NextChar] <= '9') &&
                    !(Temp[NextChar] == '_'))
                    return false;

                NextChar++;
            }
            
            return true;
        }

		/// <summary>
		/// Gets a character-separated value from a string, effectively gets the next GARRETRA variable or token from the buffer.
		/// If <paramref name="NextChar"/> is passed, then the start position of the next token is assigned to <paramref name="NextChar"/> 
		/// and <paramref name="Buffer"/> is not modified, otherwise the next token is removed from <paramref name="Buffer"/>.
		/// </summary>
		/// <param name="Buffer">The buffer to get the token from.</param>
		/// <param name="NextChar">Specify -1 to remove the token from the buffer, otherwise receives the start position 
		/// of the next token.</param>
		/// <returns>The next token, or an empty string if no token found.</returns>
		public static string GetGARRETRAVariable(string Buffer, out int NextChar)
		{
			// NextChar is set to 0, not -1, so the call reports the position. Buffer is a by-value
			// copy here in any case.
			NextChar = 0;
			return GetGARRETRAVariable(ref Buffer, ref NextChar);
		}

        /// <summary>
        /// Gets a character-separated value from a string, effectively gets the next GARRETRA variable or token from the buffer.
        /// </summary>
        /// <param name="Buffer">The buffer to get the token from.</param>
        /// <returns>The next token, or an empty string if no token found.</returns>
        public static string GetGARRETRAVariable(ref string Buffer)
		{
			int NextChar = -1;

			return GetGARRETRAVariable(ref Buffer, ref NextChar);
		}

		/// <summary>
		/// Gets a character-separated value from a string, effectively gets the next GARRETRA variable or token from the buffer.
		/// If <paramref name="NextChar"/> is passed, then the start position of the next token is assigned to <paramref name="NextChar"/> 
		/// and <paramref name="Buffer"/> is not modified, otherwise the next token is removed from <paramref name="Buffer"/>.
		/// </summary>
		/// <param name="Buffer">The buffer to get the token from.</param>
		/// <param name="NextChar">Specify -1 to remove the token from the buffer, otherwise receives the start position 
		/// of the next token.</param>
		/// <returns>The next token, or an empty string if no token found.</returns>
		internal static string GetGARRETRAVariable(ref string Buffer, ref int NextChar)
		{
			//If 'NextChar' <> -1 then;			//	CharStart is a return parameter;
			//Else;								//	CharStart is an in\out parameter; 

			string ActualBuffer;
			char AChar;
			StringBuilder sbToken = new StringBuilder("", 64);
			int chartotal;


			ActualBuffer = Buffer.TrimStart();
			if (ActualBuffer.Length == 0)
				return "";

			int pos;
			AChar = ActualBuffer[0];
			if (AChar == '\"' || AChar == '\'')
			{
				ActualBuffer = ActualBuffer.Substring(1);
				pos = ActualBuffer.IndexOf(AChar);
				// A doubled quote inside the literal is kept as one quote character, e.g. 'a''b'n
				// -> a'b.
				while (pos != -1 && pos + 1 < ActualBuffer.Length && ActualBuffer[pos + 1] == AChar)
				{
					sbToken.Append(ActualBuffer.Substring(0, pos + 1));
					ActualBuffer = ActualBuffer.Substring(pos + 2);
					pos = ActualBuffer.IndexOf(AChar);
				}

				// Check for trailing 'n' or 'N'
				if (pos == -1 || pos + 1 >= ActualBuffer.Length || ActualBuffer.Substring(pos + 1, 1).IndexOfAny("nN".ToCharArray()) == -1)
					return "";

				sbToken.Append(ActualBuffer.Substring(0, pos));
				// Skips both the closing quote and the trailing n.
				ActualBuffer = ActualBuffer.Substring(pos + 2);

				// Measured against the untrimmed Buffer, so the position includes any leading
				// whitespace.
				chartotal = Buffer.Length - ActualBuffer.Length;
				if (sbToken.Length == 0)
					return "";
			}
			else
			{
				chartotal = 0;
				bool done = false;
				while (!done && chartotal < ActualBuffer.Length)
				{
					if (!(ActualBuffer[chartotal] >= 'A' && ActualBuffer[chartotal] <= 'Z') &&
						!(ActualBuffer[chartotal] >= 'a' && ActualBuffer[chartotal] <= 'z') &&
						!(ActualBuffer[chartotal] >= '0' && ActualBuffer[chartotal] <= '9') &&
						!(ActualBuffer[chartotal] == '_'))
					{
						done = true;
						continue;
					}

					sbToken.Append(ActualBuffer[chartotal]);
					chartotal++;
				}
				if (sbToken.Length == 0)
					return "";

				// An unquoted token may not start with a digit. On every "" return, Buffer and
				// NextChar are left as they were.
				if (sbToken[0] >= '0' && sbToken[0] <= '9')
					return "";

				// Every character read was appended to the token, so its length equals the
				// characters consumed.
				ActualBuffer = ActualBuffer.Substring(sbToken.Length);
				chartotal = Buffer.Length - ActualBuffer.Length;
			}

			// -1 is the sentinel meaning "consume from Buffer". Any other incoming value only
			// receives the position and leaves Buffer unchanged.
			if (NextChar != -1)
				NextChar = chartotal;
			else
				Buffer = ActualBuffer;

			return sbToken.ToString();
		}

		/// <summary>
		/// Gets GARRETRA number from the front of the string.
		/// <para>
		/// If <paramref name="NextChar"/> is passed, then the start position of the next token is assigned to 
		/// <paramref name="NextChar"/> and <paramref name="Buffer"/> is not modified, otherwise the next token is removed 
		/// from <paramref name="Buffer"/>.
		/// </para>
		/// </summary>
		/// <param name="Buffer">The buffer to get the number from.</param>
		/// <param name="NextChar">The start position of the number read, or -1 if the number should be removed from 
		/// the front of the buffer.</param>
		/// <returns>True if a number was read; false otherwise.</returns>
		public static bool GetGARRETRANumber(string Buffer, out double Value, out int NextChar)
		{
			NextChar = 0;
			Value = 0;

			return GetGARRETRANumber(ref Buffer, ref Value, ref NextChar);
		}


		/// <summary>
		/// Gets GARRETRA number from the front of the string and removes it from the <paramref name="Buffer"/>
		/// argument.
		/// </summary>
		/// <param name="Buffer">The buffer to get the number from.</param>
		/// <param name="Value">The value read.</param>
		/// <returns>True if a number was read; false otherwise.</returns>
		public static bool GetGARRETRANumber(ref string Buffer, out double Value)
		{
			int NextChar = -1;
			Value = 0;

			return GetGARRETRANumber(ref Buffer, ref Value, ref NextChar);
		}

		/// <summary>
		/// Determines whether a GARRETRA number is at the front of the string and assigns the position after it to
		/// <paramref name="NextChar"/>.
		/// </summary>
		/// <param name="Buffer">The buffer to get the number from.</param>
		/// <param name="NextChar">Receives the position following the number read.</param>
		/// <returns>True if a number was read; false otherwise.</returns>
		public static bool GetGARRETRANumber(string Buffer, out int NextChar)
		{
			// Only the success flag and the position are wanted, so the value read is discarded.
			double Value = 0;
			NextChar = 0;

			return GetGARRETRANumber(ref Buffer, ref Value, ref NextChar);
		}

		/// <summary>
		/// Gets GARRETRA number from the front of the string.
		/// <para>
		/// If <paramref name="NextChar"/> is -1, then the next token is removed from <paramref name="Buffer"/>, otherwise
		/// the start position of the next token is assigned to <paramref name="NextChar"/> and <paramref name="Buffer"/> is not 
		/// modified. 
		/// </para>
		/// <para>
		/// Handles:
		/// <list type="bullet">
		/// <item><description>Leading and trailing spaces.</description></item>
		/// <item><description>Leading signs on base-10 numbers.</description></item>
		/// <item><description>Leading hex digits with 0x prefix or x or X suffix.</description></item>
		/// <item><description>Fractional numbers with optional exponent.</description></item>
		/// <item><description>It will _not_ read a float value for a hex number.</description></item>
		/// </list>
		/// </para>
		/// </summary>
		/// <param name="Buffer">The buffer to get the number from.</param>
		/// <param name="Value">The value of the number.</param>
		/// <param name="NextChar">The start position of the number read, or -1 if the number should be removed from 
		/// the front of the buffer.</param>
		/// <returns>True if a number was read; false otherwise.</returns>
		internal static bool GetGARRETRANumber(ref string Buffer, ref double Value, ref int NextChar)
		{
			/*
			* If 'NextChar' <> -1 then
			* 	CharStart is a return parameter
			* Else
			*	CharStart is an in\out parameter
			*/

			string ActualBuffer;
			bool positive = true;
			bool hex = false;
			string sign = "";

			ActualBuffer = Buffer;
			ActualBuffer = ActualBuffer.TrimStart();

			if (ActualBuffer.Length == 0)
				return false;

			if (ActualBuffer[0] == '+' || ActualBuffer[0] == '-')
			{
				sign = ActualBuffer.Substring(0, 1);
				ActualBuffer = ActualBuffer.Substring(1);
				positive = false;
			}

			// The prefix is matched case-insensitively, so "0X" is accepted too.
			if (positive && ActualBuffer.Length >= 2 && ActualBuffer.Substring(0, 2).ToLower().CompareTo("0x".ToLower()) == 0)
			{
				ActualBuffer = ActualBuffer.Substring(2);
				hex = true;
			}

			long Temp = 0;

			// Reads at most Marshal.SizeOf(long) * 2 = 16 digits and always accumulates in base
			// 16. Temp is used only on the hex path. Decimal text is re-read by the regex below,
			// so this loop mainly locates the digits and a possible 'x' suffix.
			int pos = 0;
			while (pos < ActualBuffer.Length && 
				(pos < Marshal.SizeOf(Temp) * 2) && 
				("0123456789ABCDEFabcdef".IndexOf(ActualBuffer[pos]) != -1))
			{
				// The first digit must be 0-9 unless a "0x" prefix was seen. So "FFx" is rejected
				// while "0FFx" is read as hex 255.
				if (pos == 0 && "0123456789".IndexOf(ActualBuffer[pos]) == -1 && !hex)
				{
					return false;
				}

				long pos2 = "0123456789ABCDEFabcdef".IndexOf(ActualBuffer[pos]);
				if (pos2 == -1)
				{
					return false;
				}

				// "abcdef" sit at indexes 16-21 of the lookup string, so subtracting 6 maps them
				// onto 10-15 like "ABCDEF" (e.g. 'a' 16 -> 10).
				if (pos2 > 15)
				{
					pos2 -= 6;
				}

				Temp = Temp * 16 + pos2;

				pos ++;
			}

			// With no digits read, only a leading '.' can still start a number (e.g. ".5"). The
			// length test keeps a lone sign such as "-" from indexing past the end.
			if (pos == 0)
			{
				if (ActualBuffer.Length == 0 || ActualBuffer[pos] != '.')
				{
					return false;
				}
			}

			if (pos < ActualBuffer.Length)
			{
				if (ActualBuffer[pos] == 'x' || ActualBuffer[pos] == 'X')
				{
					// A number cannot carry both the "0x" prefix and the 'x' suffix, e.g. "0x1Fx"
					// fails.
					if (hex)
					{
						return false;
					}

					hex = true;
					pos ++;
				}
			}

			if (hex)
			{
				// positive is cleared by either '+' or '-', so any leading sign rules out hex.
				// This covers both the "0x" prefix, which is only tested when no sign was seen,
				// and the 'x' suffix.
				if (!positive)
				{
					return false;
				}

				ActualBuffer = ActualBuffer.Substring(pos);
				Value = Temp;
			}
			else
			{
				Regex MyRegex;
				Match MyMatch;
				try
				{
					// The pattern has no sign, so the sign stripped above is applied after
					// parsing. The match must start at index 0. For example, "1.5e3abc" gives 1500
					// and leaves "abc".
					MyRegex = new Regex("([0-9]+([.][0-9]*)?|([.][0-9]+))([eE][+-]?[0-9]+)?");
					MyMatch = MyRegex.Match(ActualBuffer);
				}
				catch
				{
					return false;
				}

				if (MyMatch.Index != 0 || MyMatch.Length == 0)
					return false;

				try
				{
					// InvariantCulture keeps '.' as the decimal separator whatever the current
					// culture is.
					Value = Double.Parse(
						ActualBuffer.Substring(MyMatch.Index, MyMatch.Length), 
						System.Globalization.NumberStyles.AllowDecimalPoint |
							System.Globalization.NumberStyles.AllowThousands |
							System.Globalization.NumberStyles.AllowExponent,
						System.Globalization.CultureInfo.InvariantCulture);
				}
				catch
				{
					return false;
				}

				if (sign == "-")
					Value = -Value;

				ActualBuffer = ActualBuffer.Substring(MyMatch.Length);
			}

			// NextChar counts everything consumed, including leading whitespace and the sign. For
			// example, "  -2.5 rest" gives 6. On any false return neither NextChar nor Buffer is
			// touched.
			if (NextChar != -1)
				NextChar = Buffer.Length - ActualBuffer.Length;
			else
				Buffer = ActualBuffer;

			return true;
		}

        /// <summary>
        /// Gets a quoted string from the front of the string and removes it from <paramref name="Buffer"/>.
        /// </summary>
        /// <param name="Buffer">The buffer to get the quoted string from.</param>
        /// <returns>The quoted string found, or null if none was found.</returns>
		public static string GetQuotedString(ref string Buffer)
		{
			int NextChar = -1;
			return GetQuotedString(ref Buffer, ref NextChar);
		}
		

		/// <summary>
		/// Gets a quoted string from the front of the string.
		/// <para>
		/// If <paramref name="NextChar"/> is passed, then the start position of the next token is assigned to <paramref name="NextChar"/>, 
		/// <paramref name="Buffer"/> is not modified, otherwise the next token is removed from <paramref name="Buffer"/>. 
		/// </para>
		/// </summary>
		/// <param name="Buffer">The buffer to get the quoted string from.</param>
		/// <param name="NextChar">The start position of the quoted string, or -1 if the quoted string should be removed from 
		/// the front of the buffer.</param>
		/// <returns>The quoted string found, or null if none was found.</returns>
		public static string GetQuotedString(string Buffer, out int NextChar)
		{
			NextChar = 0;
			return GetQuotedString(ref Buffer, ref NextChar);
		}

		
		/// <summary>
		/// Gets a quoted string from the front of the string.
		/// <para>
		/// If <paramref name="NextChar"/> is passed, then the start position of the next token is assigned to <paramref name="NextChar"/>, 
		/// <paramref name="Buffer"/> is not modified, otherwise the next token is removed from <paramref name="Buffer"/>. 
		/// </para>
		/// </summary>
		/// <param name="Buffer">The buffer to get the quoted string from.</param>
		/// <param name="NextChar">The start position of the quoted string, or -1 to remove the quoted string from 
		/// the front of the buffer.</param>
		internal static string GetQuotedString(ref string Buffer, ref int NextChar)
		{
			//If 'NextChar' <> -1 then;			//	CharStart is a return parameter;
			//Else;								//	CharStart is an in\out parameter; 

			string ActualBuffer;

			StringBuilder sbToken = new StringBuilder(string.Empty, 64);
			ActualBuffer = Buffer.TrimStart();
			if (ActualBuffer.Length == 0)
				return null;

			int chartotal;
			char AChar = ActualBuffer[0];
			if (AChar == '\"' || AChar == '\'')
			{
				ActualBuffer = ActualBuffer.Substring(1);
				int Pos = ActualBuffer.IndexOf(AChar);
				while (Pos != -1 && Pos + 1 < ActualBuffer.Length && ActualBuffer[Pos + 1] == AChar)
				{
					sbToken.Append(ActualBuffer.Substring(0, Pos + 1));
					ActualBuffer = ActualBuffer.Substring(Pos + 2);
					Pos = ActualBuffer.IndexOf(AChar);
				}

				// Unlike the variable reader, no trailing n is needed. An unterminated quote gives
				// null, while an empty pair "" gives an empty string rather than null.
				if (Pos == -1)
					return null;

				sbToken.Append(ActualBuffer.Substring(0, Pos));
				// Pos + 1 skips only the closing quote.
				ActualBuffer = ActualBuffer.Substring(Pos + 1);

				chartotal = Buffer.Length - ActualBuffer.Length;
			}
			else
			{
				return null;
			}

			if (NextChar != -1)
				NextChar = chartotal;
			else
				Buffer = ActualBuffer;

			return sbToken.ToString();
		}

        /// <summary>
        /// Inserts quote characters into a string to support passing a string as a parameter
        /// for a statement like: TITLE "This is a ""quoted"" title";
        /// </summary>
        /// <param name="Text">The string to manipulate.</param>
        /// <param name="Quote">The quote character to insert.</param>
        /// <returns>The quoted string suitable for using in a GARRETRA program.</returns>
		public static string QuoteString(string Text, char Quote)
		{
			int previous = 0;
			int i;
			StringBuilder sbText = new StringBuilder(Quote.ToString(), 64);

			i = Text.IndexOf(Quote);
			while (i != -1)
			{
				// Copies up to and including the quote, then appends it again to double it. For
				// example, ab"c with '"' -> "ab""c".
				sbText.Append(Text.Substring(previous, i - previous + 1));
				sbText.Append(Quote);
				// Moves past the quote just copied, so the next search cannot find it again.
				previous = i + 1; // Substring does not include previous char so add 1
				i = Text.IndexOf(Quote, previous);
			}
			sbText.Append(Text.Substring(previous));
			sbText.Append(Quote);

			return sbText.ToString();
		}


        /// <summary>
        /// Inserts quote characters into a string to support passing a string as a parameter
        /// for a statement like: TITLE "This is a ""quoted"" title";
        /// </summary>
        /// <param name="Text">The string to manipulate.</param>
        /// <returns>The quoted string suitable for using in a GARRETRA program.</returns>
		public static string QuoteString(string Text)
		{
			return QuoteString(Text, '"');
		}


		public static string UnQuoteString(string text)
		{
			if (text != null)
			{
				if (text.Length > 0)
				{
					char cQuote = text.ToCharArray(0, 1)[0];
					string singleQuote = cQuote.ToString();
					if (cQuote.Equals('\'') || cQuote.Equals('"')) 
					{
						// Text is only unquoted when its first and last characters are the same
						// quote and it is longer than one character. Otherwise, including null, it
						// comes back unchanged. For example, 'it''s' -> it's.
						if (text.Length > 1
							&& text.StartsWith(singleQuote)
							&& text.EndsWith(singleQuote)) 
						{
							text = text.Substring(1, text.Length - 2);
							text = text.Replace(singleQuote + singleQuote, singleQuote);
						}
					}
				}
			}
			return text;
		}
        
        /// <summary>
        /// Takes a string (e.g. title) and completely quotes the string so it can be put
		/// into a GARRETRA program.  This means any double quote is doubled-up and the
		/// whole thing is surrounded by quotes.  If a quote type character is found
		/// that is different from the quote type being used it is doubled-up to 
		/// insure the GARRETRA parser does not interpret is as "quoted".
        /// </summary>
        /// <param name="Text">The string to normalize.</param>
        /// <param name="Quote">The quote character to normalize for.</param>
        /// <returns>The quoted string suitable for using in a GARRETRA program.</returns>
		public static string QuoteAllQuotes(string Text, char Quote)
		{

			switch (Quote)
			{
				case '"':
				case '\'':
				{
					string TempString;

					if (Quote == '"')
					{
						// Quoting with the other quote character first doubles that character.
						TempString = QuoteString(Text, '\'');
					}
					else
					{
						TempString = QuoteString(Text, '"');
					}

					// Strips the outer quotes of the first pass, then quotes again so both quote
					// kinds end up doubled. For example, a'b"c with '\'' -> 'a''b""c'.
					return QuoteString(TempString.Substring(1, TempString.Length - 2), Quote);
				}
				default:
				{
					throw new ArgumentException("Expected either a single (') or double (\") quote for the Quote parameter.", "Quote");
				}
			}
		}


        /// <summary>
        /// Takes a string (e.g. title) and completely quotes the string so it can be put
        /// into a GARRETRA program.  This means any double quote is doubled-up and the
        /// whole thing is surrounded by quotes.  If a quote type character is found
        /// that is different from the quote type being used it is doubled-up to 
        /// insure the GARRETRA parser does not interpret is as "quoted".
        /// </summary>
        /// <param name="Text">The string to normalize.</param>
        /// <returns>The quoted string suitable for using in a GARRETRA program.</returns>
		public static string QuoteAllQuotes(string Text)
		{
			// Single quote is the default.
			return QuoteAllQuotes(Text, '\'');
		}
        #endregion

		/// <summary>
		/// Splits a string into sbip, name and type pieces.
		/// </summary>
		/// <param name="sbip">The <i>sbip</i> to split.</param>
		/// <param name="path">The split path (repository).</param>
		/// <param name="name">The split name.</param>
		/// <param name="type">The split type.</param>
		/// <returns>True if the given string is in sbip format.</returns>
		public static bool SplitSBIP(string sbip, out string path, out string name, out string type)
		{
			path = string.Empty;
			name = string.Empty;
			type = string.Empty;

			// Only spaces are trimmed. The value must be non-empty after trimming, since its last
			// character is read straight away.
			sbip = sbip.Trim(new char[] {' '});

			if (sbip[sbip.Length - 1].CompareTo(')') != 0)
				return false;

			int end_type = sbip.LastIndexOf('(');
			if (end_type == -1)
				return false;

			// Searches backwards from just before '(' over the whole prefix, so the last '/'
			// before the type wins.
			int end_name = sbip.LastIndexOf('/', end_type - 1, end_type);
			if (end_name == -1)
				return false;

			// For example, "/Shared/Reports/Sales(Report)" gives path "/Shared/Reports", name
			// "Sales" and type "Report". A '/' at index 0 gives an empty path.
			path = sbip.Substring(0, end_name);
			name = sbip.Substring(end_name + 1, end_type - (end_name + 1));
			// Excludes both the '(' and the closing ')'.
			type = sbip.Substring(end_type + 1, sbip.Length - 1 - (end_type + 1));

			return true;
		}

    }
}
