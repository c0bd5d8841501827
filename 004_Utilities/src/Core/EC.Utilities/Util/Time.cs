namespace GARRETRA.EC.Utilities
{
    /// <summary>
    /// Defines time constants to make code more expressive.
    /// </summary>
    public static class Time
    {
        #region Constants

            // Milliseconds in a second
            public const int Milliseconds = 1000;
            public const int ms = 1000;

            // Seconds in a second
            public const int Second = 1;
            public const int Seconds = 1;
            public const int s = 1;

            // Seconds in a minute
            public const int Minute = 60;
            public const int Minutes = 60;
            public const int m = 60;

            // Seconds in an hour
            public const int Hour = 3600;
            public const int Hours = 3600;
            public const int h = 3600;

            // Seconds in a day
            public const int Day = 86400;
            public const int Days = 86400;
            public const int d = 86400;

            // Seconds in a week
            public const int Week = 604800;

            // Seconds in a 30-day month
            public const int Month = 2592000;

            // Seconds in a 365-day year
            public const int Year = 31536000;

        #endregion

        #region Public Members

            public static long ToMS(long val)
            {
                return (val * 1000);
            }

            public static int ToMin(int val)
            {
                return (val / 60);
            }

        #endregion
    }
}
