// CALRIRA model IRowSortItems interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IRowSortItems
    {
    }
}
