// CALRIRA model IDataResource interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IDataResource
    {
    }
}
