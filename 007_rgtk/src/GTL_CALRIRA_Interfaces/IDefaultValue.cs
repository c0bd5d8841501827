// CALRIRA model IDefaultValue interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IDefaultValue
    {
    }
}
