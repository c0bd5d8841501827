/*
 * Declares an empty interface with no members.
 */
namespace GTL_commons_Interfaces
{
    public interface IPropertyOwner
    {
    }
}
