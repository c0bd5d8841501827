/*
 * Tests a GARRETRAFormatter bound to a workspace. Its server catalogue is read through the
 * workspace's format service and written to a cache file named after the workspace identifier.
 * While the formatter is not dirty, the catalogue is read back from that file; ClearCache drops
 * the file, so the next read asks the server again. A second test formats and informats grids of
 * values column by column through a Workspace and checks its errors. EngineWithFormats serves the
 * first test: Define records entries, and ListFormats hands them back in the arrays the formatter
 * reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GARRETRA;
using GARRETRA.EC;
using GARRETRA.EC.Format;
using Xunit;

namespace Tests.ECProxy
{
    [Collection("Formats")] // the formatter's catalogues are static: these tests take turns
    public class ServerFormatTests
    {
        [Fact]
        public void ServerCatalogueIsCachedAndReadBack()
        {
            var ws = new EngineWithFormats();
            // Arguments are name, informat, procedure format, minimum, maximum and default width,
            // and left justification. "date" is given in lower case but is listed as "DATE".
            ws.Define("date", false, false, 5, 11, 7, false);
            ws.Define("MYFMT", false, true, 1, 40, 10, false);
            ws.Define("$F", false, false, 1, 32767, 1, true);
            ws.Define("TIME", true, false, 5, 32, 8, false);
            string dir = Path.Combine(Path.GetTempPath(), "fmtcache-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            // The handler records the Busy flag of each FormatEnumeration event while Formats is
            // read.
            var formatter = new GARRETRAFormatter(ws) { CachePath = dir };
            var busy = new List<bool>();
            formatter.FormatEnumeration += (s, e) => busy.Add(e.Busy);
            Assert.Equal(new[] { "DATE", "MYFMT" }, formatter.Formats.Select(f => f.Name));
            // The one listing raised two events: Busy true first, then false.
            Assert.Equal(new[] { true, false }, busy);
            // An entry defined as a procedure format is classed UserDefined.
            Assert.Equal(FormatCategory.UserDefined, formatter.Formats["MYFMT"].Category);
            Assert.Equal(ColumnType.Date, formatter.GetColumnTypeFromFormat("DATE9."));
            Assert.Equal(ColumnType.Time, formatter.GetColumnTypeFromInformat("TIME8."));
            // BEST, which the engine never defined, comes back Unknown from this formatter.
            Assert.Equal(ColumnType.Unknown, formatter.GetColumnTypeFromFormat("BEST12."));
            // The cache file name is built from CachePath and the workspace's UniqueIdentifier.
            string cacheFile = Path.Combine(dir, "FormatCache-" + ws.UniqueIdentifier + ".dat");
            Assert.Equal(cacheFile, formatter.CacheFilePath);
            Assert.True(File.Exists(cacheFile));

            // a clean cache is read back from the file, not from the server
            ws.Define("LATER", false, true, 1, 40, 5, false);
            // With DirtyFlag false the formatter reads the file, so LATER, defined after the file
            // was written, is missing.
            var again = new GARRETRAFormatter(ws) { CachePath = dir, DirtyFlag = false };
            Assert.Equal(new[] { "DATE", "MYFMT" }, again.ServerFormats.Select(f => f.Name));
            Assert.Equal(FormatCategory.UserDefined, again.ServerFormats["MYFMT"].Category);
            // Informats are listed apart, and only TIME was defined as one.
            Assert.Equal(new[] { "TIME" }, again.ServerInformats.Select(f => f.Name));

            // ClearCache deletes the file, and the next listing goes back to the engine and finds
            // LATER.
            again.ClearCache();
            Assert.False(File.Exists(cacheFile));
            Assert.Contains("LATER", again.ServerFormats.Select(f => f.Name));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ValuesAreFormattedAndInformattedByColumn()
        {
            var formatter = new GARRETRAFormatter(new Workspace());
            GARRETRAFormat[] numeric = { GARRETRAFormat.Parse("COMMA10.2"), GARRETRAFormat.Parse("F4.") };
            // Each column takes its own format, and NaN prints as ".".
            string[,] text = formatter.FormatNumericValues(new double[,] { { 1234.5, 12 }, { 7, double.NaN } }, numeric);
            Assert.Equal(new[,] { { "1234.50", "12" }, { "7.00", "." } }, text);
            // A character width cuts the text, so $3. keeps "abc".
            Assert.Equal(new[,] { { "abc" } }, formatter.FormatCharacterValues(new[,] { { "abcdef" } }, new[] { GARRETRAFormat.Parse("$3.") }));
            Assert.Equal(new[,] { { 12.5, 3 } }, formatter.InformatNumericValues(new[,] { { "12.5", "3" } }, numeric));
            Assert.Equal(new[,] { { "ab" } }, formatter.InformatCharacterValues(new[,] { { "abc" } }, new[] { GARRETRAFormat.Parse("$2.") }));

            // a value the service cannot apply throws, unless problem values are ignored
            double[,] tooWide = { { 1, 123456 } };
            Assert.Throws<GARRETRAFormatException>(() => formatter.FormatNumericValues(tooWide, numeric));
            // The true argument ignores problem values and puts asterisks filling the column width
            // in their place.
            Assert.Equal("****", formatter.FormatNumericValues(tooWide, numeric, true)[0, 1]);
            Assert.Throws<GARRETRAFormatException>(() => formatter.InformatNumericValues(new[,] { { "1", "abc" } }, numeric));
            // Giving one format for two columns throws ArgumentException.
            Assert.Throws<ArgumentException>(() => formatter.FormatNumericValues(tooWide, new[] { numeric[0] }));
            // A formatter with no workspace cannot format values and throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => new GARRETRAFormatter().FormatNumericValues(tooWide, numeric));
        }
    }

    // The IOM stand-in lists no formats; this engine lists the ones a test gives it and formats like the stand-in.
    class EngineWithFormats : FormatService, IFormatService, IWorkspace, IUtilities
    {
        readonly List<string> _names = new List<string>();
        readonly List<int[]> _rows = new List<int[]>(); // type, implementation, then the 8 attributes
        /// <summary>
        /// A fresh identifier per engine keeps each test's cache file apart.
        /// </summary>
        readonly string _id = Guid.NewGuid().ToString("N");

        public string UniqueIdentifier { get { return _id; } }
        /// <summary>
        /// Utilities and its FormatService both return the engine itself, which is how the
        /// formatter reaches ListFormats.
        /// </summary>
        public IUtilities Utilities { get { return this; } }
        IFormatService IUtilities.FormatService { get { return this; } }
        /// <summary>
        /// Services the formatter tests never touch throw NotSupportedException.
        /// </summary>
        public ILanguageService LanguageService { get { throw new NotSupportedException(); } }
        public DataService DataService { get { throw new NotSupportedException(); } }
        public IFileService FileService { get { throw new NotSupportedException(); } }
        public void Close() { }

        public void Define(string name, bool informat, bool procFormat, int minWidth, int maxWidth, int defaultWidth, bool leftJustify)
        {
            _names.Add(name);
            // Row layout is type, implementation, minimum, maximum and default width,
            // justification, then four zero attributes.
            _rows.Add(new[] { informat ? 1 : 0, procFormat ? 1 : 0, minWidth, maxWidth, defaultWidth, leftJustify ? 1 : 0, 0, 0, 0, 0 });
        }

        /// <summary>
        /// Hides the inherited listing. attributes gets 8 columns per entry, copied from each row
        /// after its first two values.
        /// </summary>
        public new void ListFormats(out string[] names, out int[] types, out int[] implementations, out int[,] attributes)
        {
            names = _names.ToArray();
            types = _rows.Select(r => r[0]).ToArray();
            implementations = _rows.Select(r => r[1]).ToArray();
            attributes = new int[names.Length, 8];
            for (int i = 0; i < names.Length; i++)
                for (int j = 0; j < 8; j++)
                    attributes[i, j] = _rows[i][j + 2];
        }
    }
}
