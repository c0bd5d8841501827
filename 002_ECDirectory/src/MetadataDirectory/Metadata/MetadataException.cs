using System;

using GARRETRA.EC.Directory.Metadata;
using GARRETRA.EC.Utilities.RMP;

namespace GARRETRA.EC.Directory.Metadata
{
    /// <summary>
    /// Represents MetadataDirectory specific exceptions.
    /// </summary>
    [Transferable]
    public sealed class MetadataException : Exception
    {
        private eErrorCode m_ErrorCode;

        /// <summary>
        /// Default constructor.
        /// Initializes a new instance of the MetadataException Class.
        /// </summary>
        public MetadataException() : base() { }

        /// <summary>
        /// Overloaded constructor accepting specification of an error code.
        /// </summary>
        /// <param name="errorCode">
        /// The error code that should be associated with the new
        /// MetadataException object instance.
        /// </param>
        /// <param name="message">
        /// A message to be associated with the new MetadataException instance.
        /// Each instance of MetadataException must contain a message specified
        /// via a constructor.
        /// </param>
        public MetadataException(eErrorCode errorCode, string message)
            : base(message)
        {
            m_ErrorCode = errorCode;
        }
        
        /// <summary>
        /// Overloaded constructor accepting specification of an error code and
        /// an underlying inner exception.
        /// </summary>
        /// <param name="errorCode">
        /// The error code that should be associated with the new
        /// MetadataException object instance.
        /// </param>
        /// <param name="msg">
        /// A message to be associated with the new MetadataException instance.
        /// Each instance of MetadataException must contain a message specified
        /// via a constructor.
        /// </param>
        /// <param name="inner">
        /// An exception the new MetadataException was caused by.
        /// </param>
        public MetadataException(eErrorCode errorCode, string msg, Exception inner)
            : base(msg, inner)
        {
            m_ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the error code associated with the current MetadataException
        /// instance.
        /// Error codes are a mechanism to identify the specific kind of
        /// MetadataException.
        /// </summary>
        public eErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
            set { m_ErrorCode = value; }
        }
    }
}
