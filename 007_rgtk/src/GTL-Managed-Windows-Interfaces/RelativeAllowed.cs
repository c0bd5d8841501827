/*
 * Relative ranges allowed: all, none, or combinations of prior, current and future.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum RelativeAllowed
    {
        ALL, NONE, PRIOR, PRIOR_CURRENT, CURRENT, CURRENT_FUTURE, FUTURE
    }
}
