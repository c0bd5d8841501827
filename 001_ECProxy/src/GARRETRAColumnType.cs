namespace GARRETRA.EC
{
	/// <summary>
	/// The variable types supported by GARRETRA internally.
	/// </summary>
	public enum GARRETRAColumnType
	{
        /// <summary>
        /// GARRETRA Numeric Variable.
        /// </summary>
		Numeric,

        /// <summary>
        /// GARRETRA Character Variable.
        /// </summary>
		Character,

        /// <summary>
        /// Unknown.
        /// </summary>
		Unknown
	}
}
