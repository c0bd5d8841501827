using System;
using System.Linq;

namespace GARRETRA.EC.Format
{
    /// <summary>
    /// This class contains helper functions that convert dates, and times from the GARRETRA format into
    /// Dot Net, and Excel formats.
    /// MSDN Doc: http://support.microsoft.com/kb/214326
    /// </summary>
    public static class DateTimeValuesConverter
    {
        private const int JAN_01_0001_InGARRETRA = -715509;
        private const int MAR_01_1900_InGARRETRA = -21855;
        private const int MAR_01_4000_InGARRETRA = 745154;
        private const int MAR_01_8000_InGARRETRA = 2206123;
        private const int JAN_01_10000_InGARRETRA = 2936548;

        private const int FEB_29_1900_InExcel = 60;
        private const int FEB_29_4000_InExcel = 767070;
        private const int FEB_29_8000_InExcel = 2228040;

        /// <summary>
        /// Number of days between the reference point of the two systems, GARRETRA and .NET
        /// </summary>
        private const int DaysBetweenSASandDotNetReference = 715509; //from 1960 to 0001

        /// <summary>
        /// Number of days between the reference point of the two systems, GARRETRA and Excel
        /// </summary>
        private const int DaysBetweenSASandExcelReference = 21916;//from 1960 to 1900
        private const int SecondsPerDay = 86400;

        /// <summary>
        /// Converts the supplied GARRETRA date value into a .NET DateTime value
        /// </summary>
        public static DateTime GARRETRADateToDotNet(double garretraDateValue)
        {
            return GARRETRADateToDotNet((Decimal)garretraDateValue);
        }

        /// <summary>
        /// Converts the supplied GARRETRA date value into a .NET DateTime value
        /// </summary>
        public static DateTime GARRETRADateToDotNet(Decimal garretraDateValue)
        {
            /*
             * GARRETRA dates ranges from Jan 01 0001 (-715509) to Jan 01 10000 (2936548)
             * However, .NET DateTime object has a valid range, and GARRETRA values outside of that range will
             * result to an exceed exception
             * Hence, we'll cap values outside of the range to match .NET DateTime.
             * Notice that: MSDN advises that comparison made between Decimals and comparison values
             * need to performed using >,<,=,>=,<=. Using instead GreaterThanOrEqual operator directly on Decimals
             * may not yield the correct comparison results
             * More info: msdn.microsoft.com/en-us/library/system.decimal(v=vs.100).aspx
             */
            if (garretraDateValue < JAN_01_0001_InGARRETRA)
            {
                return DateTime.MinValue;
            }
            if (garretraDateValue >= JAN_01_10000_InGARRETRA)
            {
                return DateTime.MaxValue;
            }

            /*
             * .NET treats the years 4000 and 8000 as leap years, GARRETRA does not,
             * so dates from March 4000 and March 8000 onwards are shifted accordingly.
             */
            decimal mutableGARRETRADateValue = garretraDateValue;
            if (mutableGARRETRADateValue >= MAR_01_8000_InGARRETRA)
            {
                mutableGARRETRADateValue = mutableGARRETRADateValue + 2;
            }
            else if (mutableGARRETRADateValue >= MAR_01_4000_InGARRETRA)
            {
                mutableGARRETRADateValue = mutableGARRETRADateValue + 1;
            }

            //Based on https://docs.microsoft.com/en-us/dotnet/api/system.datetime.ticks?view=netframework-4.7.2
            //a tick is equal to 100 nanoseconds
            //A day has 24 hours
            //A hour has 60 minutes
            //a minute has 60 seconds
            //60 seconds x 60 minutes x 24 hours = 86400 seconds per day
            //86400 secs/day × 10,000,000 ticks/sec = 864,000,000,000 ticks/day
            mutableGARRETRADateValue += DaysBetweenSASandDotNetReference;
            long dotNetTicks = (long)Math.Round(mutableGARRETRADateValue * 864000000000L);
            return new DateTime(dotNetTicks);
        }

        /// <summary>
        /// Converts the supplied GARRETRA datetime value into a .NET DateTime value
        /// </summary>
        public static DateTime GARRETRADatetimeToDotNet(double garretraDatetimeValue)
        {
            decimal convertedGarretraDate = (Decimal)garretraDatetimeValue / SecondsPerDay;

            DateTime dotNetDateTimeValue = GARRETRADateToDotNet(convertedGarretraDate);

            return dotNetDateTimeValue;
        }

        /// <summary>
        /// Converts the supplied GARRETRA time value into a .NET TimeSpan value
        /// </summary>
        public static TimeSpan GARRETRATimeToDotNet(double garretraTimeValue)
        {
            double garretraNumTicks = garretraTimeValue * TimeSpan.TicksPerSecond;

            if (garretraNumTicks <= long.MinValue)
            {
                return TimeSpan.MinValue;
            }
            if (garretraNumTicks >= long.MaxValue)
            {
                return TimeSpan.MaxValue;
            }

            return new TimeSpan((long)garretraNumTicks);
        }

        /// <summary>
        /// Converts the supplied .NET DateTime value into a GARRETRA date value
        /// </summary>
        public static double DotNetToGARRETRADate(DateTime dotNetDateTime)
        {
            int adjustmentForFeb29 = DaysBetweenSASandDotNetReference;
            if (dotNetDateTime >= new DateTime(8000, 2, 29))
            {
                adjustmentForFeb29 = adjustmentForFeb29 + 2;
            }
            else if (dotNetDateTime >= new DateTime(4000, 2, 29))
            {
                adjustmentForFeb29++;
            }

            double garretraDate = dotNetDateTime.Ticks / 864000000000.0;
            garretraDate -= adjustmentForFeb29;

            return garretraDate;
        }

        /// <summary>
        /// Converts the supplied .NET DateTime value into a GARRETRA datetime value
        /// </summary>
        public static double DotNetToGARRETRADatetime(DateTime dotNetDateTime)
        {
            double garretraDatePart = DotNetToGARRETRADate(dotNetDateTime.Date);

            garretraDatePart *= SecondsPerDay;

            double garretraTimepart = DotNetToGARRETRATime(dotNetDateTime.TimeOfDay);

            double numOfGarretraSecs = garretraDatePart + garretraTimepart;

            return numOfGarretraSecs;
        }

        /// <summary>
        /// Converts the supplied .NET TimeSpan value into a GARRETRA time value
        /// </summary>
        public static double DotNetToGARRETRATime(TimeSpan dotNetTime)
        {
            return dotNetTime.Ticks / ((double)TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// Converts the supplied GARRETRA date value into an Excel date value
        /// </summary>
        public static double GARRETRADateToExcel(double garretraDateValue, bool make1904Date)
        {
            int adjustmentForFeb29 = DaysBetweenSASandExcelReference;

            if (garretraDateValue < MAR_01_1900_InGARRETRA)
            {
                adjustmentForFeb29--;
            }
            else if (garretraDateValue >= MAR_01_8000_InGARRETRA)
            {
                adjustmentForFeb29 = adjustmentForFeb29 + 2;
            }
            else if (garretraDateValue >= MAR_01_4000_InGARRETRA)
            {
                adjustmentForFeb29++;
            }

            double excelDateValue = garretraDateValue + adjustmentForFeb29;

            if (make1904Date)
            {
                excelDateValue = Excel1900To1904(excelDateValue);
            }

            return excelDateValue;
        }

        /// <summary>
        /// Converts the supplied GARRETRA datetime value into an Excel datetime value
        /// </summary>
        public static double GARRETRADatetimeToExcel(double garretraDatetimeValue, bool make1904Date)
        {
            double garretraDatePart = garretraDatetimeValue / SecondsPerDay;

            return GARRETRADateToExcel(garretraDatePart, make1904Date);
        }

        /// <summary>
        /// Converts the supplied GARRETRA time value into an Excel time value
        /// </summary>
        public static double GARRETRATimeToExcel(double garretraTimeValue)
        {
            double excelTimeValue = garretraTimeValue / SecondsPerDay;

            // excel value for serialDateTime == 0 (days before reference point, which is jan.1 1900 00:00:00) has the same representation as this same serialDateTime + 1 day, which is 1
            // representation = 1900-01-01 00:00:00
            // So, we need to make sure negative excel dates are cast in the positive 0-1 date range
            // for example:
            // a serialDateTime of -1.75 in excel is 1899-12-30 06:00:00
            // a serialDateTime of 0.25 in excel is also 1899-12-30 06:00:00
            if (excelTimeValue < 0)
            {
                excelTimeValue -= Math.Truncate(excelTimeValue) - 1;
            }
            //we need to trim times beyond the 10,000 reference 
            else if (excelTimeValue >= 2958466)
            {
                excelTimeValue -= Math.Truncate(excelTimeValue) - 2958466 + 1;
            }

            return excelTimeValue;
        }

        /// <summary>
        /// Converts the supplied Excel date value into a GARRETRA date values
        /// </summary>
        public static double ExcelToGARRETRADate(double excelValue, bool is1904Date)
        {
            if (is1904Date)
            {
                excelValue = Excel1904To1900(excelValue);
            }

            int adjustmentForFeb29 = DaysBetweenSASandExcelReference;

            if (excelValue < FEB_29_1900_InExcel)
            {
                adjustmentForFeb29--;
            }
            else if (FEB_29_8000_InExcel <= excelValue)
            {
                adjustmentForFeb29 = adjustmentForFeb29 + 2;
            }
            else if (excelValue >= FEB_29_4000_InExcel)
            {
                adjustmentForFeb29++;
            }

            double garretraDateValue = excelValue - adjustmentForFeb29;

            return garretraDateValue;
        }

        /// <summary>
        /// Converts the supplied Excel datetime value into a GARRETRA datetime value
        /// </summary>
        public static double ExcelToGARRETRADatetime(double excelValue, bool is1904Date)
        {
            return ExcelToGARRETRADate(excelValue, is1904Date) * SecondsPerDay;
        }

        /// <summary>
        /// Converts the supplied Excel value into a GARRETRA time value
        /// </summary>
        public static double ExcelToGARRETRATime(double excelValue)
        {
            double garretraDatePart = (double)Math.Truncate(excelValue);
            double garretraTimePart = excelValue - garretraDatePart;
            
            return garretraTimePart * SecondsPerDay;
        }

        /// <summary>
        /// Converts an "Excel 1900" value into the corresponding "Excel 1904" value
        /// </summary>
        public static double Excel1900To1904(double excelValue1900)
        {
            //1904 date system = 1900 date system - 1462 days; 
            return excelValue1900 - 1462;
        }

        /// <summary>
        /// Converts an "Excel 1904" value into the corresponding "Excel 1900" value
        /// </summary>
        public static double Excel1904To1900(double excelValue1904)
        {
            return excelValue1904 + 1462;
        }
    }
}
