/*
 * A value range whose min and max bounds are strings.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IStringRange : IAbstractValueType
    {
		string min { get; set; }
		string max { get; set; }
    }
}
