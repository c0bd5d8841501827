using System;

namespace GARRETRA.EC.Format
{
    /// <summary>
    /// The exception thrown when the GARRETRA format service cannot format or informat a value.
    /// </summary>
    [Serializable]
    public class GARRETRAFormatException : Exception
    {
        public GARRETRAFormatException(string message)
            : base(message)
        { }
    }
}
