/*
 * A result column that adds a maximum length.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IStringColumn : IResultColumn, IBIRDModel, IPropertyOwner, IEventDispatcher
    {
        int maxLength { get; set; }
    }
}
