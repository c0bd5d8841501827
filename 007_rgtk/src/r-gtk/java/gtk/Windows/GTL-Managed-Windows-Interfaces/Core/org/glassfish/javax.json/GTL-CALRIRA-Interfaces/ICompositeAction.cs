// CALRIRA model ICompositeAction interface
using System.Collections.Generic;
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Action made of several navigation actions, kept in list order under the one inherited name.
    /// </summary>
    public interface ICompositeAction : IAbstractAction
    {
        List<INavigationAction> actions
        {
            get;
            set;
        }
    }
}
