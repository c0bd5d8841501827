namespace GARRETRA.EC
{
	/// <summary>
	/// Whether the format is a standard Excel format, special format, custom format (user-defined) or is specified by
	/// a formula.
	/// </summary>
	public enum ExcelFormatType
    {
        /// <summary>
        /// Format not found/supported.
        /// </summary>
		NotFound = 0,

        /// <summary>
        /// Standard format supported by Excel.
        /// </summary>
		Standard = 1,

        /// <summary>
        /// Special format supported by Excel.
        /// </summary>
		Special = 2,

        /// <summary>
        /// Custom (Excel User-Defined) format.
        /// </summary>
		Custom = 3,

        /// <summary>
        /// Format defined with a string or formula.
        /// </summary>
		Formula = 4
	}
}
