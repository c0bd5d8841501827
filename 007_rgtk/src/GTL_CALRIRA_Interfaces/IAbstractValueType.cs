// CALRIRA model IAbstractValueType interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IAbstractValueType
    {
    }
}
