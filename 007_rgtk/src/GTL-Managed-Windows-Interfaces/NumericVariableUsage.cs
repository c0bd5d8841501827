/*
 * Roles for a numeric variable: quantitative, categorical or brush.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum NumericVariableUsage
    {
        QUANTITATIVE, CATEGORICAL, BRUSH
    }
}
