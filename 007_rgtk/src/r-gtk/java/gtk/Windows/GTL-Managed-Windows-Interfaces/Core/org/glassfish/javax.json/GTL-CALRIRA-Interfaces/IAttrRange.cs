// CALRIRA model IAttrRange interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// One named range with string bounds, plus a color and a label for values that fall inside it.
    /// </summary>
    public interface IAttrRange : IBIRDModel
    {

        string name
        {
            get;
            set;
        }

        string minValue
        {
            get;
            set;
        }

        /// <summary>
        /// Each exclude flag pairs with the bound just above it, minExclude with minValue and
        /// maxExclude with maxValue.
        /// </summary>
        bool minExclude
        {
            get;
            set;
        }

        string maxValue
        {
            get;
            set;
        }

        bool maxExclude
        {
            get;
            set;
        }

        string rangeColor
        {
            get;
            set;
        }

        string label
        {
            get;
            set;
        }

        /// <summary>
        /// classificationCode tags the range as BELOW_TARGET, ON_TARGET or ABOVE_TARGET, the only
        /// three codes.
        /// </summary>
        AttrRangeClassificationCode classificationCode
        {
            get;
            set;
        }
    }
}
