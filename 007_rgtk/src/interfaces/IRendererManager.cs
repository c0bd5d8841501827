/*
 * A renderer manager contract whose only member is cleanup.
 */
namespace GTL_gtl_Interfaces
{
    public interface IRendererManager
    {
        void cleanup();
    }
}
