/*
 * A range constraint that also bounds length by minimum and maximum.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IStringRangeConstraint : IAbstractRangeConstraintType
    {
		int minLength { get; set; }
		int maxLength { get; set; }
    }
}
