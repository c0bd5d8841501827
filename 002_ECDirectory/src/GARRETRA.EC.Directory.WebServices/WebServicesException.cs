using System;

namespace GARRETRA.EC.Directory.WebServices
{
    /// <summary>
    /// Represents failures of the mid-tier web services.
    /// </summary>
    public sealed class WebServicesException : Exception
    {
        public enum eErrorCode { ServiceRegistry }

        public WebServicesException(eErrorCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public eErrorCode ErrorCode { get; private set; }
    }
}
