/*
 * Horizontal alignments; AUTO is zero, so it is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum HorizontalAlignment
    {
        AUTO,
        CENTER,
        RIGHT,
        LEFT
    }
}
