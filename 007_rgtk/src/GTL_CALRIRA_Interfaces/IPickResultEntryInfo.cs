/*
 * Gives an entry's label, value and uint color, with a cleanup method.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface IPickResultEntryInfo 
    {
		void cleanup();
		string getLabel();
		string getValue();
		uint getColor();
    }
}
