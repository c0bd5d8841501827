/*
 * Lists Simple MAPI return codes as integer constants and carries a failed mail call's code in an
 * exception, so callers can compare MapiException.MapiError with MapiConstants to tell, for
 * example, a user cancel from a login failure.
 */
using System;

namespace GARRETRA.Shared
{
    /// <summary>Simple MAPI return codes (mapi.h).</summary>
    public static class MapiConstants
    {
        /// <summary>
        /// Zero is the only success value; any other code a mail call returns is a failure or a
        /// cancellation.
        /// </summary>
        public const int SUCCESS_SUCCESS = 0;
        public const int MAPI_E_USER_ABORT = 1;
        public const int MAPI_E_FAILURE = 2;
        public const int MAPI_E_LOGIN_FAILURE = 3;
        public const int MAPI_E_DISK_FULL = 4;
        public const int MAPI_E_INSUFFICIENT_MEMORY = 5;
        public const int MAPI_E_BLK_TOO_SMALL = 6;
        /// <summary>
        /// No constant is listed for 7, so a code of 7 has no name here.
        /// </summary>
        public const int MAPI_E_TOO_MANY_SESSIONS = 8;
        public const int MAPI_E_TOO_MANY_FILES = 9;
        public const int MAPI_E_TOO_MANY_RECIPIENTS = 10;
        public const int MAPI_E_ATTACHMENT_NOT_FOUND = 11;
        public const int MAPI_E_ATTACHMENT_OPEN_FAILURE = 12;
        public const int MAPI_E_ATTACHMENT_WRITE_FAILURE = 13;
        public const int MAPI_E_UNKNOWN_RECIPIENT = 14;
        public const int MAPI_E_BAD_RECIPTYPE = 15;
        public const int MAPI_E_NO_MESSAGES = 16;
        public const int MAPI_E_INVALID_MESSAGE = 17;
        public const int MAPI_E_TEXT_TOO_LARGE = 18;
        public const int MAPI_E_INVALID_SESSION = 19;
        public const int MAPI_E_TYPE_NOT_SUPPORTED = 20;
        public const int MAPI_E_AMBIGUOUS_RECIPIENT = 21;
        public const int MAPI_E_MESSAGE_IN_USE = 22;
        public const int MAPI_E_NETWORK_FAILURE = 23;
        public const int MAPI_E_INVALID_EDITFIELDS = 24;
        public const int MAPI_E_INVALID_RECIPS = 25;
        public const int MAPI_E_NOT_SUPPORTED = 26;
    }

    /// <summary>A mail call that failed, with the MAPI return code.</summary>
    public class MapiException : Exception
    {
        private readonly int m_MapiError;

        /// <summary>
        /// The message is for display; the numeric code is kept separately so handling can branch
        /// on it rather than on text.
        /// </summary>
        public MapiException(int mapiError, string message) : base(message)
        {
            m_MapiError = mapiError;
        }

        public int MapiError
        {
            get { return m_MapiError; }
        }
    }
}
