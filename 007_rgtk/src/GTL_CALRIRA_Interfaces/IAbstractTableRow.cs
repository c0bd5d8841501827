// CALRIRA model IAbstractTableRow interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IAbstractTableRow
    {
    }
}
