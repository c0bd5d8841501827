/*
 * A leaf node type that passes its XML and "Prompt" to OMBase.
 */
using System;

namespace GARRETRA.EC.Directory.Model
{
	public class Prompt : OMBase
	{
		internal Prompt( String xmlStr, Base parent )
			: base( xmlStr, parent, eNodeType.Leaf, "Prompt" )
		{
		}
	}
}
