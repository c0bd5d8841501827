// CALRIRA model IColumnSortItems interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IColumnSortItems
    {
    }
}
