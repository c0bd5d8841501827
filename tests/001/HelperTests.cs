/*
 * Checks the static helpers in three groups. First, date, datetime and time conversions between
 * GARRETRA day and second counts, .NET values and Excel serial numbers. Second, guessing raw data
 * types from text and merging them across a column. Third, building, parsing and quoting names,
 * literals, numbers and SBIP paths. The parsing helpers that take a ref buffer consume what they
 * read and leave the rest of the string in it.
 */
using System;
using GARRETRA.EC;
using GARRETRA.EC.Format;
using Xunit;
using Raw = GARRETRA.EC.RawDataTypes.RawTypeEnum;

namespace Tests.ECProxy
{
    public class HelperTests
    {
        [Fact]
        public void DatesConvertBetweenGarretraDotNetAndExcel()
        {
            var day = new DateTime(2024, 7, 5);
            // Day 0 is 1 January 1960, and 5 July 2024 is day 23562.
            Assert.Equal(new DateTime(1960, 1, 1), DateTimeValuesConverter.GARRETRADateToDotNet(0.0));
            Assert.Equal(23562, DateTimeValuesConverter.DotNetToGARRETRADate(day));
            Assert.Equal(day, DateTimeValuesConverter.GARRETRADateToDotNet(23562.0));
            // The flag picks the Excel date system: false gives serial 45478, and true gives
            // 44016, 1462 days fewer. ExcelToGARRETRADate with the same flag undoes it.
            Assert.Equal(45478, DateTimeValuesConverter.GARRETRADateToExcel(23562, false));
            Assert.Equal(44016, DateTimeValuesConverter.GARRETRADateToExcel(23562, true));
            Assert.Equal(23562, DateTimeValuesConverter.ExcelToGARRETRADate(44016, true));
            // Excel counts a 29 Feb 1900 that never was: days before March 1900 shift by one
            Assert.Equal(1, DateTimeValuesConverter.GARRETRADateToExcel(DateTimeValuesConverter.DotNetToGARRETRADate(new DateTime(1900, 1, 1)), false));
            // A day count beyond the .NET range clamps to DateTime.MaxValue instead of throwing.
            Assert.Equal(DateTime.MaxValue, DateTimeValuesConverter.GARRETRADateToDotNet(3000000.0));

            // Datetimes count seconds from the same origin, so 14:30 adds 14.5 × 3600 = 52200 to
            // 23562 × 86400.
            double dt = DateTimeValuesConverter.DotNetToGARRETRADatetime(day.AddHours(14.5));
            Assert.Equal(23562.0 * 86400 + 52200, dt);
            Assert.Equal(day.AddHours(14.5), DateTimeValuesConverter.GARRETRADatetimeToDotNet(dt));
            // With flag false, serial 45478 is midnight of day 23562.
            Assert.Equal(23562.0 * 86400, DateTimeValuesConverter.ExcelToGARRETRADatetime(45478, false));
            // Going back to Excel, the seconds become a fraction of the day, compared to 9 places.
            Assert.Equal(45478 + 52200 / 86400.0, DateTimeValuesConverter.GARRETRADatetimeToExcel(dt, false), 9);
            Assert.Equal(TimeSpan.FromMinutes(90), DateTimeValuesConverter.GARRETRATimeToDotNet(5400));
            // Times are seconds, and a negative time wraps into the day: -64800 + 86400 = 21600
            // seconds, which is 0.25 of a day.
            Assert.Equal(0.25, DateTimeValuesConverter.GARRETRATimeToExcel(-64800));
            // Only the fraction of the serial counts as time, so 45478.25 gives 0.25 × 86400 =
            // 21600.
            Assert.Equal(21600, DateTimeValuesConverter.ExcelToGARRETRATime(45478.25), 6);
        }

        [Fact]
        public void RawTextTypesAreGuessedAndMerged()
        {
            // Text that fits no pattern is String, while a lone period gives None.
            Assert.Equal(Raw.String, RawDataTypes.GetRawDataType("abc"));
            Assert.Equal(Raw.None, RawDataTypes.GetRawDataType("."));
            // Results are flag sets, so the tests mask them: "1,234.5" sets at least one numeric
            // flag, and "$12.50" sets the dollar currency flag.
            Assert.NotEqual(Raw.None, RawDataTypes.GetRawDataType("1,234.5") & Raw.Numeric);
            Assert.Equal(Raw.Currency_Dollar, RawDataTypes.GetRawDataType("$12.50") & Raw.Currency);
            Assert.NotEqual(Raw.None, RawDataTypes.GetRawDataType("31DEC2023") & Raw.Date_DDMONYY);
            Assert.Equal(Raw.Time_24Hr, RawDataTypes.GetRawDataType("14:30"));
            Assert.Equal(Raw.Time_12Hr, RawDataTypes.GetRawDataType("2:30 PM"));
            // A sign inside the digits, as in "12+34", sets no numeric flag.
            Assert.Equal(Raw.None, RawDataTypes.GetRawDataType("12+34") & Raw.Numeric);

            // a column starts with the type of its first value; the others are merged in
            Raw column = RawDataTypes.GetRawDataType("12/31/2023");
            // Merging two month/day/year dates keeps that date flag, and
            // MakeFinalTypeDetermination settles on Date_MM_DD_YY.
            column = RawDataTypes.MergeRawDataTypes(column, RawDataTypes.GetRawDataType("01/15/2024"));
            Assert.Equal(Raw.Date_MM_DD_YY, RawDataTypes.MakeFinalTypeDetermination(column));
            Raw numbers = RawDataTypes.MergeRawDataTypes(RawDataTypes.GetRawDataType("1,234.5"), RawDataTypes.GetRawDataType("$12.50"));
            // A number and a dollar amount merge into the union of their flags.
            Assert.Equal(Raw.Numeric_Period | Raw.Currency_Dollar, numbers);
            // Merging in text that fits neither type, or merging a currency with a date, collapses
            // the result to String.
            Assert.Equal(Raw.String, RawDataTypes.MergeRawDataTypes(column, RawDataTypes.GetRawDataType("n/a")));
            Assert.Equal(Raw.String, RawDataTypes.MergeRawDataTypes(RawDataTypes.GetRawDataType("$1"), RawDataTypes.GetRawDataType("31DEC2023")));
        }

        [Fact]
        public void NamesAndQuotesFollowGarretraRules()
        {
            // A name with a space becomes a quoted name literal with the n suffix, and an embedded
            // quote is doubled.
            Assert.Equal("'my var'n", UtilityFunctions.GARRETRAValidLiteral("my var"));
            Assert.Equal("'it''s'n", UtilityFunctions.GARRETRAValidLiteral("it's"));
            // With both flags true the literal uses double quotes and drops the n. With the first
            // flag alone it keeps single quotes, still without the n.
            Assert.Equal("\"my var\"", UtilityFunctions.GARRETRAValidLiteral("my var", true, true));
            Assert.Equal("'it''s'", UtilityFunctions.GARRETRAValidLiteral("it's", true));
            // A name that is already valid comes back unchanged.
            Assert.Equal("sales", UtilityFunctions.GARRETRAValidLiteral("sales"));
            // A leading digit gets an underscore and the space becomes one; a second argument cuts
            // the name to that length.
            Assert.Equal("_2024_sales", UtilityFunctions.GetValidGARRETRAName("2024 sales"));
            Assert.Equal("abc", UtilityFunctions.GetValidGARRETRAName("abcdef", 3));
            Assert.True(UtilityFunctions.IsValidGARRETRAName("_x1", 32));
            Assert.False(UtilityFunctions.IsValidGARRETRAName("1x", 32));

            string buffer = "'my var'n, next";
            // The literal is read and unquoted, and the buffer keeps everything after its closing
            // n.
            Assert.Equal("my var", UtilityFunctions.GetGARRETRAVariable(ref buffer));
            Assert.Equal(", next", buffer);
            double value;
            buffer = "-1.5e2 rest";
            // Exponent notation parses, so -1.5e2 is -150.
            Assert.True(UtilityFunctions.GetGARRETRANumber(ref buffer, out value));
            Assert.Equal(-150, value);
            // This overload reports through next where parsing stopped; hex 0x1F gives 31.
            Assert.True(UtilityFunctions.GetGARRETRANumber("0x1F", out value, out int next));
            Assert.Equal(31, value);
            buffer = "\"say \"\"hi\"\"\" tail";
            // Doubled quotes inside collapse to one, and the buffer resumes after the closing
            // quote.
            Assert.Equal("say \"hi\"", UtilityFunctions.GetQuotedString(ref buffer));
            Assert.Equal(" tail", buffer);
            buffer = "'no end";
            // A quote that is never closed gives null.
            Assert.Null(UtilityFunctions.GetQuotedString(ref buffer));

            // QuoteString wraps in double quotes and doubles those inside, while UnQuoteString
            // undoes single-quote doubling.
            Assert.Equal("\"a \"\"b\"\"\"", UtilityFunctions.QuoteString("a \"b\""));
            Assert.Equal("a 'b'", UtilityFunctions.UnQuoteString("'a ''b'''"));
            // QuoteAllQuotes wraps in single quotes and doubles both quote kinds; passing 'x' as
            // the quote character throws ArgumentException.
            Assert.Equal("'it''s \"\"x\"\"'", UtilityFunctions.QuoteAllQuotes("it's \"x\""));
            Assert.Throws<ArgumentException>(() => UtilityFunctions.QuoteAllQuotes("x", 'x'));

            string path, name, type;
            // SplitSBIP splits at the last slash and at the parenthesized type, and returns false
            // when there is no type.
            Assert.True(UtilityFunctions.SplitSBIP("/Shared Data/Reports/Sales(Report)", out path, out name, out type));
            Assert.Equal(new[] { "/Shared Data/Reports", "Sales", "Report" }, new[] { path, name, type });
            Assert.False(UtilityFunctions.SplitSBIP("no type", out path, out name, out type));
        }
    }
}
