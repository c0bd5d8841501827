// CALRIRA model IBIRDExpression interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Wraps expression text in one content string; ICalculatedItem uses it for its expression.
    /// </summary>
    public interface IBIRDExpression : IBIRDModel
    {
        string content
        {
            get;
            set;
        }
    }
}
