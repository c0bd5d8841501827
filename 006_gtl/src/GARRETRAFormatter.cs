using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GTL
{
    // Formats values for the graph's labels and tips. The native SAS format engine is not rebuilt:
    // a numeric w.d format gives the number with d decimals; other formats and text give the value as it is.
    public class GARRETRAFormatter
    {
        private static readonly Regex s_formatSpec = new Regex(@"^\d*\.(\d*)$");

        public GARRETRAFormatter()
        {
        }

        public string format(string formatName, object value)
        {
            CultureInfo invariant = CultureInfo.InvariantCulture;
            Match spec = s_formatSpec.Match(formatName == null ? "" : formatName.Trim());
            if (!spec.Success || value == null || value is string)
            {
                return Convert.ToString(value, invariant);
            }
            string decimals = spec.Groups[1].Length > 0 ? spec.Groups[1].Value : "0";
            return Convert.ToDouble(value, invariant).ToString("F" + decimals, invariant);
        }

        // The managed formatter holds no native resources.
        public void cleanup()
        {
        }
    }
}
