// CALRIRA model IVisualContainerElement interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IVisualContainerElement
    {
    }
}
