// CALRIRA model ITableRowNumber interface
namespace GTL_CALRIRA_Interfaces
{
    public interface ITableRowNumber
    {
    }
}
