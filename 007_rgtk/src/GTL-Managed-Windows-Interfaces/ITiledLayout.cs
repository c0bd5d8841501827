/*
 * Layout element carrying a vertical or horizontal orientation.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITiledLayout : ILayoutElement
    {
        LayoutElementOrientation orientation { get; set; }
    }
}
