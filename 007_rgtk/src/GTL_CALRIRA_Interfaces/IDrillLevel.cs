// CALRIRA model IDrillLevel interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IDrillLevel
    {
    }
}
