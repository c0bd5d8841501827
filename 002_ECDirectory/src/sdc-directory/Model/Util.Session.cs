using GARRETRA.EC.Utilities;

namespace GARRETRA.EC.Directory.Model
{
    static partial class Util
    {
        /// <summary>The session of the calling code (its temporary folder).</summary>
        internal static ISession CurrentSession
        {
            get { return GARRETRA.EC.Utilities.Util.CurrentSession; }
        }

        /// <summary>A random key of letters and digits; fLowerCase keeps it to lower case.</summary>
        internal static string GetUniqueKey(int length, bool fLowerCase)
        {
            return GARRETRA.EC.Utilities.Util.GetUniqueKey(length, fLowerCase);
        }
    }
}
