namespace GARRETRA.EC.Directory.Model
{
    public partial class File
    {
        /// <summary>The transfer modes of files, as Server.TransferMode takes them.</summary>
        public static class eAccessMode
        {
            public const Server.eTransferMode Binary = Server.eTransferMode.Binary;
            public const Server.eTransferMode Text = Server.eTransferMode.Text;
        }
    }
}
