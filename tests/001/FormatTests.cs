/*
 * Exercises the format layer in three steps: parsing and comparing format specs, looking them up
 * in the built-in format and informat catalogues, and mapping them to column types, format
 * categories and Excel number formats in both directions. Most tests call static members directly.
 * The exception is a parameterless GARRETRAFormatter, which answers from the built-in catalogues
 * alone. Because the catalogues are static, the class shares a collection with the server
 * catalogue tests, so the two never run at once.
 */
using System;
using System.Linq;
using GARRETRA.EC;
using GARRETRA.EC.Format;
using Xunit;

namespace Tests.ECProxy
{
    [Collection("Formats")] // the formatter's catalogues are static: these tests take turns
    public class FormatTests
    {
        [Fact]
        public void FormatSpecParsesAndCompares()
        {
            // Name keeps the case it was given ("comma"), while width 10 and decimal 2 come from
            // the digits on either side of the period.
            GARRETRAFormat f = GARRETRAFormat.Parse("comma10.2");
            Assert.Equal("comma", f.Name);
            Assert.Equal(10, f.Width);
            Assert.Equal(2, f.Decimal);
            Assert.Equal("$CHAR8.", GARRETRAFormat.Parse("$CHAR8.").ToString());
            // Equality ignores the name's case, so "comma10.2" equals a format built as COMMA, 10,
            // 2. A different decimal count makes the two unequal.
            Assert.True(f == new GARRETRAFormat("COMMA", 10, 2));
            Assert.True(f != GARRETRAFormat.Parse("COMMA10.1"));
            // An empty spec parses to Empty rather than failing.
            Assert.Equal(GARRETRAFormat.Empty, GARRETRAFormat.Parse(""));

            GARRETRAFormat bad;
            // TryParse reports a bad spec with false instead of throwing; here the name starts
            // with a digit and is refused.
            Assert.False(GARRETRAFormat.TryParse("9ABC.", out bad));
            // Without the closing period "DATE9" is refused, although "DATE9." parses.
            Assert.False(GARRETRAFormat.TryParse("DATE9", out bad));
            // A spec with no digits after the period gets -1 as its decimal, so "AB1." is AB,
            // width 1, decimal -1.
            Assert.Equal(new GARRETRAFormat("AB", 1, -1), GARRETRAFormat.Parse("AB1."));
            // Where TryParse would return false, Parse throws FormatException instead.
            Assert.Throws<FormatException>(() => GARRETRAFormat.Parse("A.B"));
        }

        [Fact]
        public void BuiltinCatalogueHasCategories()
        {
            // The catalogue is indexed by a full spec, so "DATE9." finds the DATE entry. That
            // entry renders its width as w, as "DATEw.".
            GARRETRAFormatInfo date = GARRETRAFormatter.BuiltinFormats["DATE9."];
            Assert.Equal(FormatCategory.Date, date.Category);
            Assert.Equal(5, date.MinWidth);
            Assert.Equal(11, date.MaxWidth);
            Assert.Equal("DATEw.", date.ToString());
            // The entry under the empty name renders its width-and-decimal placeholder as "w.d".
            Assert.Equal("w.d", GARRETRAFormatter.BuiltinFormats[""].DisplayNameWD);

            // ByCategory filters the catalogue, and every Currency entry, DOLLAR among them, also
            // reports the Currency column type.
            var currency = GARRETRAFormatter.BuiltinFormats.ByCategory(FormatCategory.Currency);
            Assert.Contains("DOLLAR", currency.Select(i => i.Name));
            Assert.All(currency, i => Assert.Equal(ColumnType.Currency, i.ColumnType));
            // The built-in catalogue holds no user-defined entries.
            Assert.Empty(GARRETRAFormatter.BuiltinFormats.ByCategory(FormatCategory.UserDefined));
            // Informats have a catalogue of their own, with their own categories.
            Assert.Equal(FormatCategory.DateTime, GARRETRAFormatter.BuiltinInformats["ANYDTDTM"].Category);
        }

        [Fact]
        public void ColumnAndFormatTypeFollowFormatThenInformat()
        {
            GARRETRAFormat none = GARRETRAFormat.Empty;
            // GetColumnType goes by the format first; the informat decides only when the format is
            // Empty, as in the next assertion.
            Assert.Equal(ColumnType.Date, GARRETRAFormatter.GetColumnType(GARRETRAFormat.Parse("MMDDYY10."), none));
            Assert.Equal(ColumnType.Time, GARRETRAFormatter.GetColumnType(none, GARRETRAFormat.Parse("TIME8.")));
            // a character format on a numeric column: the informat decides
            Assert.Equal(ColumnType.Currency, GARRETRAFormatter.GetColumnType(GARRETRAColumnType.Numeric, GARRETRAFormat.Parse("$8."), GARRETRAFormat.Parse("DOLLAR10.")));
            // An unknown format leaves the column's own storage type to decide, Character here.
            Assert.Equal(ColumnType.Character, GARRETRAFormatter.GetColumnType(GARRETRAColumnType.Character, GARRETRAFormat.Parse("NOSUCH."), none));

            // With an Unknown column type, the format's category alone decides.
            Assert.Equal(FormatCategory.DateTime, GARRETRAFormatter.GetFormatType(GARRETRAColumnType.Unknown, GARRETRAFormat.Parse("DATETIME20."), none));
            // a plain numeric format gives way to the informat's category
            Assert.Equal(FormatCategory.Date, GARRETRAFormatter.GetFormatType(GARRETRAColumnType.Numeric, GARRETRAFormat.Parse("BEST12."), GARRETRAFormat.Parse("DATE9.")));

            bool useDefault;
            // A Time column offers the Numeric and Time groups combined as flags, and useDefault
            // comes back true.
            Assert.Equal(FormatCategory.Numeric | FormatCategory.Time, GARRETRAFormatter.GetFormatGroups(ColumnType.Time, out useDefault));
            Assert.True(useDefault);

            // Created without a workspace, the formatter answers from the built-in catalogues, and
            // an unknown name gives Unknown instead of throwing.
            var local = new GARRETRAFormatter();
            Assert.Equal(ColumnType.Date, local.GetColumnTypeFromFormat("DATE9."));
            Assert.Equal(ColumnType.GeoRef, local.GetColumnTypeFromInformat("$GEOREF20."));
            Assert.Equal(ColumnType.Unknown, local.GetColumnTypeFromFormat("NOSUCH."));
        }

        [Fact]
        public void ExcelFormatsConvertBothWays()
        {
            // Empty maps to the "General" pattern.
            Assert.Equal("General", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Empty));
            // The width is dropped and the decimal count becomes that many zeros: DOLLAR10.2 gives
            // "$#,##0.00", and PERCENT8.1 gives "0.0%".
            Assert.Equal("$#,##0.00", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("DOLLAR10.2")));
            Assert.Equal("0.0%", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("PERCENT8.1")));
            // For TIME the decimals go on the seconds, so TIME11.2 ends in ".00".
            Assert.Equal("h:mm:ss.00", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("TIME11.2")));
            Assert.Equal("mmm", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("MONNAME3.")));
            Assert.Equal("#,##0.0%", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("NLPCT8.1")));
            Assert.Equal("#\\ ????/????", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("FRACT8.")));
            // JULIAN comes out as a plain month/day/year date pattern.
            Assert.Equal("m/d/yyyy", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("JULIAN5.")));
            ExcelFormatType type;
            // The overload with an out argument says why the result is empty: NotFound for an
            // unknown name.
            Assert.Equal("", GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("NOSUCH8."), out type));
            Assert.Equal(ExcelFormatType.NotFound, type);

            GARRETRAFormat sas;
            ExcelFormatClassType cls;
            // DATE9. taken to Excel and converted back returns DATE9., classed as Date.
            Assert.Equal(ExcelFormatType.Standard, ExcelToGARRETRAFormat.ConvertExcelFormat(GARRETRAFormatter.GetExcelFormat(GARRETRAFormat.Parse("DATE9.")), out sas, out cls));
            Assert.Equal("DATE9.", sas.ToString());
            Assert.Equal(ExcelFormatClassType.Date, cls);
            // A two-section currency pattern with negatives in parentheses becomes DOLLAR. It
            // takes the converter's own width of 20 and the pattern's two decimal places.
            ExcelToGARRETRAFormat.ConvertExcelFormat("$#,##0.00;($#,##0.00)", out sas, out cls);
            Assert.Equal("DOLLAR20.2", sas.ToString());
            Assert.Equal(ExcelFormatClassType.Currency, cls);
            // Without a currency sign, the same parenthesized negative pattern becomes NEGPAREN
            // with no decimals.
            ExcelToGARRETRAFormat.ConvertExcelFormat("#,##0_);(#,##0)", out sas, out cls);
            Assert.Equal("NEGPAREN12.", sas.ToString());
            // The locale tag in square brackets picks the prefix of a locale-specific datetime
            // format; the same pattern under another tag gives another prefix.
            ExcelToGARRETRAFormat.ConvertExcelFormat("[$-407]dd.mm.yyyy hh:mm", out sas, out cls);
            Assert.Equal("DEUDFDT18.", sas.ToString());
            // Column typing knows the converted locale format and gives Date.
            Assert.Equal(ColumnType.Date, GARRETRAFormatter.GetColumnType(sas, GARRETRAFormat.Empty));
            ExcelToGARRETRAFormat.ConvertExcelFormat("[$-42F]dd.mm.yyyy hh:mm", out sas, out cls);
            Assert.Equal("MACDFDT18.", sas.ToString());
            // The text pattern "@" has no format counterpart and returns NotFound.
            Assert.Equal(ExcelFormatType.NotFound, ExcelToGARRETRAFormat.ConvertExcelFormat("@", out sas, out cls));
            // the letters of a quoted label are no date or time codes
            ExcelToGARRETRAFormat.ConvertExcelFormat("0.00\" secs\"", out sas, out cls);
            Assert.Equal("F12.2", sas.ToString());

            // ConvertExcelInformat classes an hour-and-minute pattern with AM/PM as Time.
            ExcelToGARRETRAFormat.ConvertExcelInformat("h:mm AM/PM", out sas, out cls);
            Assert.Equal(ExcelFormatClassType.Time, cls);
            Assert.Equal(ExcelFormatClassType.DateTime, new ExcelToGARRETRAFormat().GetFormatClass("m/d/yy h:mm"));
            // A leading locale tag leaves the class alone, and the pattern after it still reads as
            // a date.
            Assert.Equal(ExcelFormatClassType.Date, new ExcelToGARRETRAFormat().GetFormatClass("[$-409]m/d/yyyy"));
        }
    }
}
