using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace GTL
{
    // Formats values for the graph's labels and tips with the common SAS formats:
    // w.d, COMMAw.d, DOLLARw.d, PERCENTw.d, DATEw.; BESTw. and other numeric formats give the shortest
    // number, character formats and text give the value as it is.
    public class GARRETRAFormatter
    {
        private static readonly Regex s_formatSpec = new Regex(@"^([A-Za-z_]*?)(\d*)\.(\d*)$");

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
            double number = Convert.ToDouble(value, invariant);
            string decimals = spec.Groups[3].Length > 0 ? spec.Groups[3].Value : "0";
            switch (spec.Groups[1].Value.ToUpperInvariant())
            {
                case "":        return number.ToString("F" + decimals, invariant);
                case "COMMA":   return number.ToString("N" + decimals, invariant);
                case "DOLLAR":  return (number < 0 ? "-$" : "$") + Math.Abs(number).ToString("N" + decimals, invariant);
                case "PERCENT": return (number * 100).ToString("F" + decimals, invariant) + "%";
                case "DATE":
                    string pattern = spec.Groups[2].Value == "9" || spec.Groups[2].Value == "11" ? "ddMMMyyyy" : "ddMMMyy";
                    return new DateTime(1960, 1, 1).AddDays(Math.Floor(number)).ToString(pattern, invariant).ToUpperInvariant();
                default:        return number.ToString("G", invariant);
            }
        }

        // The managed formatter holds no native resources.
        public void cleanup()
        {
        }
    }
}
