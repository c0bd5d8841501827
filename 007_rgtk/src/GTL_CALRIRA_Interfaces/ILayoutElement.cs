// CALRIRA model ILayoutElement interface
namespace GTL_CALRIRA_Interfaces
{
    public interface ILayoutElement
    {
    }
}
