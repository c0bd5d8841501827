// CALRIRA model IPromptSpecialization interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IPromptSpecialization
    {
    }
}
