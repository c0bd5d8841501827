/*
 * Extends IDataDefinition with a list of child data definitions and an enum for the child query
 * relationship.
 */
using System.Collections.Generic;

namespace GTL_CALRIRA_Interfaces
{
    public interface IParentDataDefinition : IDataDefinition
    {
		List<IDataDefinition> dataDefinitions { get; set; }
		ChildQueryRelationshipType childQueryRelationship { get; set; }
    }
}
