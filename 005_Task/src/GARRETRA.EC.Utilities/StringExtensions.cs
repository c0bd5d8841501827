namespace GARRETRA.EC.Utilities
{
    /// <summary>The GARRETRA quoting helpers of UtilityFunctions as string extensions.</summary>
    public static class StringExtensions
    {
        public static string GARRETRAValidLiteral(this string text)
        {
            return UtilityFunctions.GARRETRAValidLiteral(text);
        }

        public static string QuoteString(this string text)
        {
            return UtilityFunctions.QuoteString(text);
        }
    }
}
