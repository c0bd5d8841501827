/*
 * Static entry points that forward report parsing to static methods of
 * GTL.GARRETRAReportCLIWrapper, found at run time through ManagedObjectFactory. Each overload
 * returns null when the type cannot be found and throws MissingMethodException when the named
 * method is absent. Results are cast with as, so a result of another type also comes back as null.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace GTL_Managed_Windows_Interfaces
{
	public class GARRETRAReportWrapper
	{
		/// <summary>
		/// Passes the file list and the image width and height unchanged to parse; invoking with a
		/// null target works only because that method is static.
		/// </summary>
		public static List<IGTLGraphView> parse( List<string> fullyQualifiedFilenames, Int32 imageWidth, Int32 imageHeight )
        {
        	
			Type t = ManagedObjectFactory.FindType( "GTL.GARRETRAReportCLIWrapper" );
			if( t != null )
			{
				MethodInfo method = t.GetMethod( "parse" );
				if( method != null )
				{
					return method.Invoke( null, new Object[]{ fullyQualifiedFilenames, imageWidth, imageHeight } ) as List<IGTLGraphView>;
				}
				else
				{
					throw new MissingMethodException( "parse" );
				}
			}
			return null;
        }

        /// <summary>
        /// Forwards to parseVisualElement, selecting one visual element of one section from a
        /// report directory, with baseURL passed along as given.
        /// </summary>
        public static List<IGTLGraphView> parse( string fullyQualifiedReportDirectory, string visualElement, int section, string baseURL ) { 
            Type t = ManagedObjectFactory.FindType("GTL.GARRETRAReportCLIWrapper");
            if (t != null)
            {
                MethodInfo method = t.GetMethod("parseVisualElement");
                if (method != null)
                {
                    return method.Invoke(null, new Object[] { fullyQualifiedReportDirectory, visualElement, section, baseURL }) as List<IGTLGraphView>;
                }
                else
                {
                    throw new MissingMethodException("parseVisualElement(string, string, int, string)");
                }
            }
            return null;
        }

        /// <summary>
        /// Returns a single view rather than a list, chosen by table element, section, and a row
        /// and column index passed to parseTableElement.
        /// </summary>
        public static IGTLGraphView parse(string fullyQualifiedReportDirectory, string tableElement, int section, int rowIndex, int columnIndex)
        {
            Type t = ManagedObjectFactory.FindType("GTL.GARRETRAReportCLIWrapper");
            if (t != null)
            {
                MethodInfo method = t.GetMethod("parseTableElement");
                if (method != null)
                {
                    return method.Invoke(null, new Object[] { fullyQualifiedReportDirectory, tableElement, section, rowIndex, columnIndex }) as IGTLGraphView;
                }
                else
                {
                    throw new MissingMethodException("parseTableElement(string, string, int, int, int)");
                }
            }
            return null;
        }
    
    }
}
