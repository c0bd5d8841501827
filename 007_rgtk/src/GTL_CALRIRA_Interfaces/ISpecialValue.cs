/*
 * A value type marked only by a type string.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface ISpecialValue : IAbstractValueType
    {
		string type { get; set; }
    }
}
