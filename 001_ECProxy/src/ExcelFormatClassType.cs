using System;

namespace GARRETRA.EC
{
	/// <summary>
	/// The various formatting classes that Excel formats fall into.
	/// </summary>
	public enum ExcelFormatClassType
	{
        /// <summary>
        /// Standard any format.
        /// </summary>
		Normal = 0,

        /// <summary>
        /// Date format.
        /// </summary>
		Date = 1,

        /// <summary>
        /// Time format.
        /// </summary>
		Time = 2,

        /// <summary>
        /// DateTime format.
        /// </summary>
		DateTime = 3,

        /// <summary>
        /// Currency format.
        /// </summary>
		Currency = 4,

        /// <summary>
        /// Some other type of format (e.g. percentage).
        /// </summary>
		Other = 5
	}
}
