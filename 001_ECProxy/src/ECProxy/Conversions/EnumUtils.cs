using GARRETRA.EC.Format;

namespace GARRETRA.EC
{
    /// <summary>
    /// Collection of utility methods for EC enumerations.
    /// </summary>
    public sealed class EnumUtils
    {
        /// <summary>
        /// Disallow direct instance creation attempts.
        /// </summary>
        private EnumUtils()
        {
        }

        /// <summary>
        /// Gets the exportable display string for the ColumnType value supplied.
        /// </summary>
        /// <returns>A string containing the exportable display value of the enumeration.</returns>
        public static string GetColumnTypeDisplayString(ColumnType colType)
        {
            string displayString;

            switch (colType)
            {
                case ColumnType.Character:
                    displayString = Strings.ColumnType_Character;
                    break;
                case ColumnType.Currency:
                    displayString = Strings.ColumnType_Currency;
                    break;
                case ColumnType.Date:
                    displayString = Strings.ColumnType_Date;
                    break;
                case ColumnType.GeoRef:
                    displayString = Strings.ColumnType_GeoRef;
                    break;
                case ColumnType.Numeric:
                    displayString = Strings.ColumnType_Numeric;
                    break;
                case ColumnType.Time:
                    displayString = Strings.ColumnType_Time;
                    break;
                case ColumnType.Unknown:
                    displayString = Strings.ColumnType_Unknown;
                    break;
                default:
                    displayString = colType.ToString();
                    break;
            }

            return displayString;
        }

        /// <summary>
        /// Gets the exportable display string for the GARRETRA Column Type enumeration value supplied.
        /// </summary>
        /// <returns>A string containing the exportable display value of the enumeration.</returns>
        public static string GetGARRETRAColumnTypeDisplayString(GARRETRAColumnType garretraColType)
        {
            string displayString;

            switch (garretraColType)
            {
                case GARRETRAColumnType.Character:
                    displayString = Strings.ColumnType_Character;
                    break;
                case GARRETRAColumnType.Numeric:
                    displayString = Strings.ColumnType_Numeric;
                    break;
                case GARRETRAColumnType.Unknown:
                    displayString = Strings.ColumnType_Unknown;
                    break;
                default:
                    displayString = garretraColType.ToString();
                    break;
            }

            return displayString;
        }
    }
}
