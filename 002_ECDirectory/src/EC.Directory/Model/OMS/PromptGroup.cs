/*
 * A leaf node type that passes its XML and "PromptGroup" to OMBase.
 */
using System;

namespace GARRETRA.EC.Directory.Model
{
	public class PromptGroup : OMBase
	{
		internal PromptGroup( String xmlStr, Base parent )
			: base( xmlStr, parent, eNodeType.Leaf, "PromptGroup" )
		{
		}
	}
}
