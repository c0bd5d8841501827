/*
 * A leaf node type that passes its XML and "Report" to OMBase.
 */
using System;

namespace GARRETRA.EC.Directory.Model
{
	public class Report : OMBase
	{
		internal Report( String xmlStr, Base parent )
			: base( xmlStr, parent, eNodeType.Leaf, "Report" )
		{
		}
	}
}
