namespace GARRETRA.EG.QueryModel
{
    /// <summary>What a query writes its result to.</summary>
    public enum QUERY_OP_TYPE
    {
        QUERY_OP_TYPE_USEAPPOPTION,
        QUERY_OP_TYPE_TABLE,
        QUERY_OP_TYPE_VIEW,
        QUERY_OP_TYPE_REPORT
    }
}
