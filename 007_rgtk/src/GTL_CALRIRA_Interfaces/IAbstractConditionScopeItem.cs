// CALRIRA model IAbstractConditionScopeItem interface
namespace GTL_CALRIRA_Interfaces
{
    public interface IAbstractConditionScopeItem
    {
    }
}
