/*
 * A leaf identity node, built either from a parent alone or from an XML string and a parent; it
 * declares no members of its own.
 */
namespace GARRETRA.EC.Directory
{
    namespace Model
    {
        public class User: Identity
        {
            internal User(Base parent)
                :
                base(parent, eNodeType.Leaf)
            {
            }

            internal User(string xmlStr, Base parent)
                :
                base(xmlStr, parent, eNodeType.Leaf)
            {
            }
        }
    }
}
