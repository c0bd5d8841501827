// Stand-in for the GARRETRACombridge type library: the one-time password call of a metadata connection.
// The SASOMI stand-in's connection implements it; SASOMI.MetadataServer keeps what it issues.
namespace GARRETRACombridge
{
    public interface ICombridgeConnection
    {
        /// <summary>Issues a one-time password for userid ("" = the connected user).</summary>
        void GetNewID(string userid, out string newUserID, out string newEncodedPassword);
    }
}
