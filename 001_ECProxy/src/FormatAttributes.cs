using System;

namespace GARRETRA.EC.Format
{
	/// <summary>
	/// Attributes defining a format.
	/// </summary>
	public struct FormatAttributes
	{
        /// <summary>
        /// Allowed or default minimum width of the format.
        /// </summary>
		public Int16 MinimumWidth;

        /// <summary>
        /// Allowed maximum width of the format.
        /// </summary>
		public Int16 MaximumWidth;

        /// <summary>
        /// Default width of the format.
        /// </summary>
		public Int16 DefaultWidth;

        /// <summary>
        /// Justification of the data within the space occupied by the format.
        /// </summary>
		public Int16 Justification;

        /// <summary>
        /// Allowed or default minimum number of decimals of the format.
        /// </summary>
		public Int16 MinimumDecimals;

        /// <summary>
        /// Allowed maximum number of decimals of the format.
        /// </summary>
		public Int16 MaximumDecimals;

        /// <summary>
        /// Default number of decimals of the format.
        /// </summary>
		public Int16 DefaultDecimals;

        /// <summary>
        /// Default modifier value.
        /// </summary>
		public Int16 DefaultModifier;
	}
}
