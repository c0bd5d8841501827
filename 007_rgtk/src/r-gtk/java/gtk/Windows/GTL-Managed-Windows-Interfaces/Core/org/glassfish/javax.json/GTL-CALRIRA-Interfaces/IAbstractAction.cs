// CALRIRA model IAbstractAction interface
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    /// <summary>
    /// Base model contract for actions; it adds only a name to what IBIRDModel requires, and
    /// ICompositeAction extends it.
    /// </summary>
    public interface IAbstractAction : IBIRDModel
    {

        string name
        {
            get;
            set;
        }
    }
}
