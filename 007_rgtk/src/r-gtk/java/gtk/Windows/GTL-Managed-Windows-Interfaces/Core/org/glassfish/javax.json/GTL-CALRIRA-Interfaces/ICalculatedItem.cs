// CALRIRA model ICalculatedItem interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Data item computed from an expression, declaring the CALRIRADataType its result has.
    /// </summary>
    public interface ICalculatedItem : IDataItem
    {

        CALRIRADataType dataType
        {
            get;
            set;
        }

        IBIRDExpression expression
        {
            get;
            set;
        }
    }
}
