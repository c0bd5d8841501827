using System;

namespace GARRETRA.EC.GARRETRAWebExtensions
{
    /// <summary>
    /// Web helpers.
    /// </summary>
    public static class Util
    {
        /// <summary>Escapes a metadata object id for use as a URL path segment or query value.</summary>
        public static string EscapeObjectIdForUrl(this string objectId)
        {
            return Uri.EscapeDataString(objectId);
        }
    }
}
