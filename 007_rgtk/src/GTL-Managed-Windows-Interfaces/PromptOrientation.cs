/*
 * Orientation for prompts: HORIZONTAL (0) or VERTICAL (1).
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum PromptOrientation
    {
        HORIZONTAL, VERTICAL
    }
}
