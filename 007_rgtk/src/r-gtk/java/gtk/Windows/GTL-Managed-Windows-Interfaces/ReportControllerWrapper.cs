/*
 * Builds an IReportController by class name through ManagedObjectFactory, handing the factory the
 * ISASReportConfiguration parameter type and reportMetadata as the argument; anything not
 * implementing IReportController comes back as null.
 */
using System;
using GTL_commons_Interfaces;
using GTL_CALRIRA_Interfaces;

namespace GTL_Managed_Windows_Interfaces
{
    public class ReportControllerWrapper
    {
		public static IReportController Create( ISASReportConfiguration reportMetadata )
		{
			String classNameString = "GTL_CALRIRA_Interfaces.ReportControllerWrapper";
			Type[] types = new Type[]{ typeof(GTL_CALRIRA_Interfaces.ISASReportConfiguration) };
			Object[] args = new Object[] { reportMetadata };
			return ManagedObjectFactory.Create( classNameString, types, args ) as IReportController;
		}
    }
}
