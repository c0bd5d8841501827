namespace GTL_gtl_Interfaces
{
    /// <summary>
    /// This enumeration defines the different types of axis scaling methods
    /// </summary>
    public enum AxisType
    {
        AUTO,
        LINEAR,
        DISCRETE,
        TIME,
        LOG,
        HIERARCHICAL
    }
}
