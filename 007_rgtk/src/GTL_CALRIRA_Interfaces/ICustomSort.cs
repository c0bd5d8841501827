// CALRIRA model ICustomSort interface
namespace GTL_CALRIRA_Interfaces
{
    public interface ICustomSort
    {
    }
}
