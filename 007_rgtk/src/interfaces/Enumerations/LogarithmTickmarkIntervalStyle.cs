/*
 * Four logarithm tick mark interval styles; AUTO is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum LogarithmTickmarkIntervalStyle
    {
        AUTO,
        LOGEXPAND,
        LOGEXPONENT,
        LINEAR
    }
}
