// CALRIRA model IAttrMapCondition interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Condition extended with a label plus a range map and a discrete map; name, scope and
    /// shareable come from ICondition.
    /// </summary>
    public interface IAttrMapCondition : ICondition
    {

        string label
        {
            get;
            set;
        }

        IRangeAttrMap rangeAttrMap
        {
            get;
            set;
        }

        IDiscreteAttrMap discreteAttrMap
        {
            get;
            set;
        }
    }
}
