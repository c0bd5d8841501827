// Stand-in for the SAS IOM format service (namespace GARRETRA). It is not the SAS engine: it lists
// no formats (so no user-defined formats either) and it formats plainly (invariant numbers, text cut
// to the width), not like SAS.
using System;
using System.Globalization;

namespace GARRETRA
{
    /// <summary>Lists the formats and informats of the engine and applies them to values.</summary>
    public interface IFormatService
    {
        /// <summary>
        /// Lists every format and informat the engine knows. types[i]: 0 format, 1 informat;
        /// implementations[i]: 0 installed with the engine, 1 defined by PROC FORMAT;
        /// attributes[i, 0..7]: minimum, maximum and default width, justification (1 left, 0 right),
        /// minimum, maximum and default decimals, default modifier.
        /// </summary>
        void ListFormats(out string[] names, out int[] types, out int[] implementations, out int[,] attributes);

        /// <summary>Formats numbers; returnCodes[i] is 0, or 1 where the value could not be formatted.</summary>
        string[] FormatNumbers(string name, int width, int decimals, double[] values, out int[] returnCodes);

        /// <summary>Formats character values; returnCodes[i] is 0, or 1 where the value could not be formatted.</summary>
        string[] FormatStrings(string name, int width, int decimals, string[] values, out int[] returnCodes);

        /// <summary>Reads numbers from text; returnCodes[i] is 0, or 1 where the text is not a number (the value is then missing, NaN).</summary>
        double[] InformatNumbers(string name, int width, int decimals, string[] values, out int[] returnCodes);

        /// <summary>Reads character values from text; returnCodes[i] is 0, or 1 where the text could not be read.</summary>
        string[] InformatStrings(string name, int width, int decimals, string[] values, out int[] returnCodes);
    }

    /// <summary>The stand-in format service.</summary>
    public class FormatService : IFormatService
    {
        public void ListFormats(out string[] names, out int[] types, out int[] implementations, out int[,] attributes)
        {   // the stand-in engine has no format catalogue of its own and no PROC FORMAT formats
            names = new string[0];
            types = new int[0];
            implementations = new int[0];
            attributes = new int[0, 8];
        }

        public string[] FormatNumbers(string name, int width, int decimals, double[] values, out int[] returnCodes)
        {
            returnCodes = new int[values.Length];
            string[] result = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                double value = values[i];
                string text = double.IsNaN(value) ? "." : value.ToString(decimals > 0 ? "F" + decimals : "G", CultureInfo.InvariantCulture);
                if (width > 0 && text.Length > width)
                {   // does not fit: the engine shows stars
                    text = new string('*', width);
                    returnCodes[i] = 1;
                }
                result[i] = text;
            }
            return result;
        }

        public string[] FormatStrings(string name, int width, int decimals, string[] values, out int[] returnCodes)
        {
            returnCodes = new int[values.Length];
            return Cut(values, width);
        }

        public double[] InformatNumbers(string name, int width, int decimals, string[] values, out int[] returnCodes)
        {
            returnCodes = new int[values.Length];
            double[] result = new double[values.Length];
            string[] texts = Cut(values, width);
            for (int i = 0; i < values.Length; i++)
            {
                string text = (texts[i] ?? string.Empty).Trim();
                if (text.Length == 0 || text == ".")
                {
                    result[i] = double.NaN;
                }
                else if (!double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result[i]))
                {
                    result[i] = double.NaN;
                    returnCodes[i] = 1;
                }
            }
            return result;
        }

        public string[] InformatStrings(string name, int width, int decimals, string[] values, out int[] returnCodes)
        {
            returnCodes = new int[values.Length];
            return Cut(values, width);
        }

        private static string[] Cut(string[] values, int width)
        {
            string[] result = new string[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                string value = values[i] ?? string.Empty;
                result[i] = (width > 0 && value.Length > width) ? value.Substring(0, width) : value;
            }
            return result;
        }
    }
}
