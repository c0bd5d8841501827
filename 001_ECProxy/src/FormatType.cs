namespace GARRETRA.EC
{
	/// <summary>
	/// The format logical types defined in the metadata.
	/// </summary>
	public enum FormatType
	{
        /// <summary>
        /// Format type.
        /// </summary>
		Format = 0,

        /// <summary>
        /// Informat type.
        /// </summary>
		Informat = 1
	}
}
