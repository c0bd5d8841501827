namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// A dashboard kept in a metadata folder.
    /// </summary>
    public class Dashboard : OMBase
    {
        internal Dashboard(string xmlStr, Base parent)
            : base(xmlStr, parent, eNodeType.Leaf, "Dashboard")
        {
        }
    }
}
