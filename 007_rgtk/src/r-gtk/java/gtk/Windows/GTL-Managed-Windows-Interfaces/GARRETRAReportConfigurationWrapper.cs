/*
 * Creates an ISASReportConfiguration by asking ManagedObjectFactory for a class by its name
 * string; an object that does not implement the interface comes back as null.
 */
using System;
using GTL_commons_Interfaces;
using GTL_CALRIRA_Interfaces;

namespace GTL_Managed_Windows_Interfaces
{
    public class GARRETRAReportConfigurationWrapper
    {
		public static ISASReportConfiguration Create()
		{
			String classNameString = "GTL_CALRIRA_Interfaces.GARRETRAReportConfigurationWrapper";
			return ManagedObjectFactory.Create( classNameString ) as ISASReportConfiguration;
		}
    }
}
