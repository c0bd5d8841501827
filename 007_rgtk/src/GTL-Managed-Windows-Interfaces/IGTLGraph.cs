/*
 * Graph surface exposing settable integer width and height plus an opacity flag.
 */
namespace GTL_Managed_Windows_Interfaces
{
    public interface IGTLGraph
    {
        int Width { get; set; }
        int Height { get; set; }
        bool Opaque { get; set; }
    }
}
