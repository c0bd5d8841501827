using System;

namespace GARRETRA.EC
{
    /// <summary>
    /// The category, or combination of categories, of a GARRETRA format or informat.
    /// <para>
    /// This can either be used as a logical flag combination, or as a simple lookup value.  Note that UserDefined and CharBinary,
    /// because they can apply to Numeric and Date and or Character and Date categories, are part of a combinable flag value only.
    /// </para>
    /// </summary>
	[Flags]
	public enum FormatCategory
	{
        /// <summary>
        /// Unknown format category.
        /// </summary>
		None = 0x0, 
        
        /// <summary>
        /// Format is a character format.
        /// </summary>
        Character = 0x1,
        
        /// <summary>
        /// Format is a numeric format.
        /// </summary>
		Numeric = 0x2,
        
        /// <summary>
        /// Format is a date format.
        /// </summary>
		Date = 0x4,
        
        /// <summary>
        /// Format is a time format.
        /// </summary>
		Time = 0x8,
        
        /// <summary>
        /// Format is either a date or time format.
        /// </summary>
		DateTime = 0x10,
        
        /// <summary>
        /// Format is a Currency format.
        /// </summary>
		Currency = 0x20,
        
        /// <summary>
        /// Format is a Display Manager user-defined format.
        /// </summary>
		UserDefined = 0x40,
        
        /// <summary>
        /// Format is a numeric binary format.
        /// </summary>
		NumBinary = 0x80,
        
        /// <summary>
        /// Format is a character binary format.
        /// </summary>
		CharBinary = 0x100,
		All = Character | Numeric | Date | Time | DateTime | Currency | UserDefined,
		AllPlusBinary = All | NumBinary | CharBinary
	}
}
