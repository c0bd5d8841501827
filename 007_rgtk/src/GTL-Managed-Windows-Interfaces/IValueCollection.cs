/*
 * Value type holding a list of nested abstract value types.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IValueCollection : IAbstractValueType
    {
        List<IAbstractValueType> values { get; set; }
    }
}
