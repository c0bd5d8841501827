/*
 * Vertical alignments; AUTO is zero, so it is the default value.
 */
namespace GTL_gtl_Interfaces
{
    public enum VerticalAlignment
    {
        AUTO,
        CENTER,
        TOP,
        BOTTOM
    }
}
