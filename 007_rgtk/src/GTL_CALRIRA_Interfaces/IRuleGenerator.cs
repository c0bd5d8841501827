/*
 * Produces an IRule through separate prepare, resolve, bind and build steps, plus cleanup.
 */
using GTL_commons_Interfaces;

namespace GTL_CALRIRA_Interfaces
{
    public interface IRuleGenerator 
    {
		void cleanup();
		void buildRule();
		void prepareDataMaps(IDataSet dataSet);
		void resolveParameters();
		void bindContext();
		int getNumberOfConditions();
		IRule getRule();
    }
}
