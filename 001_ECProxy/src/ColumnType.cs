namespace GARRETRA.EC
{
	/// <summary>
	/// Logical data types for variables within a GARRETRA dataset. 
	/// </summary>
    /// <remarks>
    /// These can be used by legacy drivers to cast GARRETRA data to the types passed by an application.
    /// It can also be used by an application driver to pass typed data to the app.
    /// </remarks>
	public enum ColumnType
	{
        /// <summary>
        /// The variable is numeric type and has no format, informat, or it's
        /// format/informat is not one of the known time, date, currency or geoloc types.
        /// </summary>
		Numeric,

        /// <summary>
        /// The variable is character.
        /// </summary>
		Character,

        /// <summary>
        /// The variable is numeric type and has a date format, informat, formatted-value
        /// attribute, or custom labelling.
        /// </summary>
		Date,

        /// <summary>
        /// The variable is numeric type and has a time format, informat, or formatted-value
        /// attribute, or custom labelling.
        /// </summary>
		Time,

        /// <summary>
        /// The variable is numeric type and has a currency format, informat, or formatted-value
        /// attribute, or custom labelling.
        /// </summary>
		Currency,

        /// <summary>
        /// The variable represents a geographic location.
        /// </summary>
        /// <remarks>
        /// These are determined by the Latitude/Longitude duad for geocoded data or the GEOZEN, GEOFIPS
        /// and GEOCODE variables in the geographic data sets for non-geocoded data.
        /// </remarks>
		GeoRef,

        /// <summary>
        /// The data type is not known.
        /// </summary>
		Unknown
	}
}
