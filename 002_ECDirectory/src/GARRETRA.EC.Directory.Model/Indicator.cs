namespace GARRETRA.EC.Directory.Model
{
    /// <summary>
    /// A dashboard indicator kept in a metadata folder.
    /// </summary>
    public class Indicator : OMBase
    {
        internal Indicator(string xmlStr, Base parent)
            : base(xmlStr, parent, eNodeType.Leaf, "Indicator")
        {
        }
    }
}
