// CALRIRA model ChildQueryRelationshipType enum

namespace GTL_CALRIRA_Interfaces
{
    public enum ChildQueryRelationshipType
    {
        PLUGGABLE,
        INDEPENDENT,
        SPARK
    }
}
