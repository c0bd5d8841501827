/*
 * Model naming a tile server by its URL string.
 */
namespace GTL_CALRIRA_Interfaces
{
    public interface ITileServer : IBIRDModel
    {
        string URL { get; set; }
    }
}
