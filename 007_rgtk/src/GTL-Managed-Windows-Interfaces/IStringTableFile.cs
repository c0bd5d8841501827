/*
 * String table model that adds a file string property.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IStringTableFile : IStringTable
    {
        string file { get; set; }
    }
}
