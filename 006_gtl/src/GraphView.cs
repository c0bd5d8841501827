/*
 * Subclasses GTLView with a settable Graph property; assigning it casts the value to GTL.Graph and
 * passes it to setGTLModel.
 */
using System.Windows.Forms.Integration;

namespace GTL
{
    public class GraphView : gtl.GTLView {
        public GraphView()
            : base()
        {
        }

        public virtual new GTL_Managed_Windows_Interfaces.IGTLGraph Graph 
        { 
            get { return _model; }
            // The cast throws InvalidCastException for an IGTLGraph that is not a GTL.Graph; null
            // passes through.
            set { setGTLModel((GTL.Graph)value); }
        }
    }
}
