/*
 * Interaction kinds as bit flags 1, 2, 4 and 8, so they can be combined with |.
 */
namespace GTL_CALRIRA_Interfaces
{
    public enum InteractionType
    {
        BRUSH = 1 << 0,
        FILTER = 1 << 1,
        DRILL = 1 << 2,
        CLEAR = 1 << 3
    }
}
