/*
 * Wraps a native graph model: the size and opacity properties read and write the GraphHolder
 * struct through the held pointer, and Cleanup frees that struct.
 */
namespace GTL
{
    public unsafe partial class Graph
    {
        internal Graph(GraphHolder* graphHolder)
        {
            pGraphHolder = graphHolder;
        }

        ~Graph() { Dispose(false); }

        public int Width
        {
            get { return pGraphHolder->width; }
            set { pGraphHolder->width = value; }
        }

        public int Height
        {
            get { return pGraphHolder->height; }
            set { pGraphHolder->height = value; }
        }

        public bool Opaque
        {
            get { return pGraphHolder->opaque; }
            set { pGraphHolder->opaque = value; }
        }

        public void Cleanup()
        {
            if (pGraphHolder != null)
            {
                Module1.delete(pGraphHolder);
                // Nulling the pointer makes a second Cleanup do nothing instead of freeing the
                // same memory twice.
                pGraphHolder = null;
            }
        }
    }
}
