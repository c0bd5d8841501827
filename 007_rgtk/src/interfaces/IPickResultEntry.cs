/*
 * Describes one pick result entry, which holds a data value, its formatted text and a label, each
 * with a getter and setter, plus cleanup.
 */
using GTL_commons_Interfaces;

namespace GTL_gtl_Interfaces
{
	public interface IPickResultEntry
	{
		
        void cleanup();

         IDataValue getValue();
         void setValue(IDataValue value);
         string getFormattedValue();
         void setFormattedValue(string formattedValue);
         string getLabel();
         void setLabel(string label);
	}
}
